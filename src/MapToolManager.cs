/*
 * Base class for map editing tools. The container is set with SetMapContrainer, and mouse and key
 * events are then routed to the virtual handlers. The base mouse-down records the press point,
 * takes the container's current selection and asks that object which handle lies under the point,
 * with 0 meaning none. ObjectChanged and SubObjectFinished let subclasses raise the two events.
 */
using System.Windows.Forms;
using System.Drawing;

using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 地图编辑对象基类
	/// </summary>
	/// 

	public delegate void ObjectSelected(object sender);
	public delegate void SubObjectFinished();
	public delegate void ObjectChange();
	public class MapTool
	{

		public event SubObjectFinished OnSubObjectFinished;
		public event ObjectChange OnObjectChange;
		protected MapContainer mapContainer;
		protected Point downPoint;
		protected int dragPoint;
		public Dalvelia.Monitor.Frame.MapObject selObject;
		protected Cursor toolCursor;

		public Cursor ToolCursor
		{
			get
			{
				return toolCursor;
			}
		}

		#region 方法：事件响应
		public virtual void DrawFinish(object sender)
		{

		}
		protected void ObjectChanged()
		{
			if (OnObjectChange != null)
			{
				OnObjectChange();
			}
		}
		protected void SubObjectFinished()
		{
			if (OnSubObjectFinished != null)
			{
				OnSubObjectFinished();
			}
		}
		public virtual void SetObject(MapObject obj)
		{

		}
		
		#endregion

		#region 方法：设置地图
		/// <summary>
		/// Must be called before any handler runs, since the handlers read mapContainer.
		/// </summary>
		public void SetMapContrainer(MapContainer mapContainer)
		{
			this.mapContainer = mapContainer;
		}
		#endregion

		#region 方法：处理消息
		public virtual void HandleMouseDown(object sender,MouseEventArgs e)
		{
			downPoint.X = e.X;
			downPoint.Y = e.Y;
			selObject = mapContainer.SelObject;
			if (selObject != null)
			{
				// Subclasses treat 0 as no handle: a drag then moves the whole object rather than
				// one point.
				dragPoint = selObject.HintTest(downPoint);
			}
			else
			{
				dragPoint = 0;
			}
		}
		public virtual void HandleMouseUp(object sender,MouseEventArgs e)
		{
		}
		public virtual void HandleMouseMove(object sender,MouseEventArgs e)
		{
		}
		public virtual void HandleDbClick(object sender)
		{
		}
		public virtual void HandleKeyDown(object sender,KeyPressEventArgs e)
		{
		}
		public virtual void HandleKeyPress(object sender,KeyPressEventArgs e)
		{

		}
		#endregion
	}
}
