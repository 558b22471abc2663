/*
 * Turns mouse input into a new map element. The first left press in edit mode asks the factory for
 * an object, hooks its finish callback, flags the container as drawing and adds the object to it.
 * After that, every press, release, move and double click goes to the object's AddPoint, tagged
 * with the kind of event. When the object raises DrawFinish, the tool drops its reference, clears
 * the drawing flag, sets AttribChange and raises the change event, plus the sub-object event if
 * the factory was primed through SetCreateObject.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 画图元
	/// </summary>
	public class MapCreaterTool : MapTool
	{
		public MapObject mapObject;//当前绘制的图元
		#region 构造：
		MapObjectFactory mapObjectFactory = null;
		public MapCreaterTool(MapObjectFactory factory) : base()
		{
			mapObjectFactory = factory;

		}
		#endregion

		#region 消息响应函数
		/// <summary>
		/// Clearing mapObject first means the next left press starts a fresh object rather than
		/// adding points to the finished one.
		/// </summary>
		public override void DrawFinish(object sender)
		{
			//按键放开后结束绘制安排
			mapObject = null;
			mapContainer.Drawing = false;
			mapContainer.AttribChange = true;
			//创建了一个复杂对象
			ObjectChanged();
			if (mapObjectFactory.DrawSub)
			{
				SubObjectFinished();
				mapObjectFactory.DrawSub = false;
			}
		}
		
		public override void HandleDbClick(object sender)
		{
			mapContainer.Cursor = Cursors.Cross;
			base.HandleDbClick (sender);
			if (mapObject != null)
			{
				// A double click carries no position, so the point passed is (0,0) and only the
				// event kind matters.
				Point pnt = new Point(0,0);
				mapObject.AddPoint(pnt,MouseEvent.MouseDbClick);
			}
		}

		public override void HandleMouseDown(object sender, MouseEventArgs e)
		{
			base.HandleMouseDown (sender, e);
			if (!mapContainer.EditStatus)
			{
				return ;
			}
			if (e.Button == MouseButtons.Left)
			{
				if (mapObject == null)
				{
					mapObject = (MapObject)mapObjectFactory.CreateMapObject();
			
					// A null from the factory ends the press without touching the container, so
					// Drawing stays false.
					if (mapObject == null)
					{
						return;
					}
					mapObject.OnDrawFinish += new DrawFinish(DrawFinish);
					mapContainer.Drawing = true;
					mapContainer.AddObject(mapObject);
				}

				Point pnt = new Point(e.X,e.Y);
				mapObject.AddPoint(pnt,MouseEvent.MouseDown);
			}
		}
		public override void HandleMouseUp(object sender, MouseEventArgs e)
		{
			base.HandleMouseUp (sender, e);
			if (mapObject != null)
			{
				Point pnt = new Point(e.X,e.Y);
				mapObject.AddPoint(pnt,MouseEvent.MouseUp);
			}
		}
		public override void HandleMouseMove(object sender,MouseEventArgs e)
		{
			//当鼠标移动的时候，设置代表元的动态绘制
			mapContainer.Cursor = Cursors.Cross;
			base.HandleMouseMove (sender, e);
			if (mapObject != null)
			{
				Point pnt = new Point(e.X,e.Y);
				if (e.Button == MouseButtons.Left)
				{
					mapObject.AddPoint(pnt,MouseEvent.MouseMoveWithDown);
				}
				else
				{
					mapObject.AddPoint(pnt,MouseEvent.MouseMove);
				}
			}
		}
		#endregion
	}
}
