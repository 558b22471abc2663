/*
 * Builds the setup every container test uses: a shown 400 by 300 form filled by a MapContainer
 * with layer "L1", and a factory with MapObject registered as type "1". Input reaches the
 * container by calling the control's protected handlers through reflection. Helpers combine those
 * calls into drags, drawings and clicks, and the element and host classes below play the calling
 * program's part.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Dalvelia.Monitor.Common;
using Dalvelia.Monitor.Frame;
using Dalvelia.Monitor.Map;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalvelia.Monitor.Map.Tests
{
	/// <summary>
	/// A shown form with a MapContainer, one layer and a factory that makes MapObject,
	/// as a calling program joins them; input is raised on the container's own events.
	/// </summary>
	public class MapFixture : IDisposable
	{
		public Form Form = new Form();
		public MapContainer Map = new MapContainer();
		public MapObjectFactory Factory = new MapObjectFactory();

		public MapFixture()
		{
			this.Form.ClientSize = new Size(400,300);
			this.Map.Dock = DockStyle.Fill;
			this.Form.Controls.Add(this.Map);
			// The form is shown before the first paint, so Refresh and DoEvents have a window to
			// paint.
			this.Form.Show();
			this.Map.CreateMapLayer("L1","Layer 1");
			Assert.Equal(0,this.Factory.AddElement(typeof(MapContainer).Assembly.Location,"1","Dalvelia.Monitor.Frame.MapObject"));
			this.Paint();
		}

		public void Paint()
		{
			this.Map.Refresh();
			// Refresh paints at once, and DoEvents then handles any queued messages.
			Application.DoEvents();
		}

		public void Mouse(string name,int x,int y,MouseButtons button = MouseButtons.Left)
		{
			// Uses one click and zero wheel delta; the button defaults to left.
			this.Invoke("On" + name,typeof(MouseEventArgs),new MouseEventArgs(button,1,x,y,0));
		}

		public void Invoke(string name,Type argType,object arg)
		{
			// Looks the handler up on Control by name and argument type, because the On methods
			// are protected.
			typeof(Control).GetMethod(name,BindingFlags.Instance | BindingFlags.NonPublic,null,new Type[] { argType },null).Invoke(this.Map,new object[] { arg });
		}

		public bool Key(Keys keys)
		{
			// ProcessCmdKey gets an empty Message, and its result tells whether the key was
			// handled.
			return (bool)typeof(MapContainer).GetMethod("ProcessCmdKey",BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this.Map,new object[] { new Message(),keys });
		}

		public static float[] Bounds(MapObject obj)
		{
			float l,t,r,b;
			obj.GetRealRect(out l,out t,out r,out b);
			return new float[] { l,t,r,b };
		}

		public void Drag(int x1,int y1,int x2,int y2)
		{
			this.Mouse("MouseDown",x1,y1);
			// One move at the integer midpoint, then one at the end: a drag from 10 to 110 passes
			// through 60.
			this.Mouse("MouseMove",(x1 + x2) / 2,(y1 + y2) / 2);
			this.Mouse("MouseMove",x2,y2);
			this.Mouse("MouseUp",x2,y2);
		}

		public MapObject Draw(int x1,int y1,int x2,int y2)
		{
			// Sets a fresh draw tool each time and takes the new element as the last one in
			// GetObjects.
			this.Map.SetMapTool(new MapCreaterTool(this.Factory));
			this.Drag(x1,y1,x2,y2);
			return (MapObject)this.Map.GetObjects()[this.Map.GetObjects().Count - 1];
		}

		public MapObject DrawChild(MapObject parent,int x1,int y1,int x2,int y2)
		{
			this.Map.SetSelObject(parent);
			this.Map.IsSubObj = true;
			// Both flags are set after selecting the parent, so the next drawing becomes its
			// child.
			this.Map.bSetChildObj = true;
			return this.Draw(x1,y1,x2,y2);
		}

		public MapSelectOneTool Select(int x,int y)
		{
			MapSelectOneTool tool = new MapSelectOneTool();
			this.Map.SetMapTool(tool);
			this.Mouse("MouseDown",x,y);
			this.Mouse("MouseUp",x,y);
			// Returns the tool so a test can call its own methods, such as SetParantObject.
			return tool;
		}

		public void Dispose()
		{
			this.Form.Dispose();
		}
	}

	/// <summary>
	/// An element type of another assembly, as a program registers one: it keeps the interfaces
	/// it is handed and may refuse to be deleted.
	/// </summary>
	public class TestElement : MapObject
	{
		/// <summary>
		/// Set to true to make BeforeDelete refuse.
		/// </summary>
		public bool Refuse;

		public IMap Map
		{
			get
			{
				return this.iMap;
			}
		}

		public IResource Resource
		{
			get
			{
				return this.iResource;
			}
		}

		public IDBEngine DBEngine
		{
			get
			{
				return this.iDBEngine;
			}
		}

		public override bool BeforeDelete()
		{
			return !this.Refuse;
		}
	}

	public class TestMap : IMap,IResource,IDBEngine
	{
		public int CurrentObjId
		{
			get
			{
				// A fixed id, so a test can tell which elements were numbered by the host.
				return 42;
			}
		}
	}
}
