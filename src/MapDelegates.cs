/*
 * Delegate signatures for map events: layer switches, redrawn images with layer size, double and
 * right clicks, object deletion, and origin and view-size changes.
 */
using System.Drawing;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	public delegate void LayerSwitch(string layerKey);
	public delegate void MapChange(Image img,int layerWidth,int layerHeight);
	public delegate void MouseDoubleClick(object obj);
	public delegate void ObjectDelete(MapObject obj);
	public delegate void OriginChange(int x,int y);
	public delegate void RightMouseDown(object obj,int x,int y);
	public delegate void ViewChange(int width,int height);
}
