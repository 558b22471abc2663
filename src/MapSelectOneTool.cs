/*
 * Selects, moves and reshapes one object on the map, and pans when nothing is selected. A press
 * asks the container to pick the object under the cursor, unless the press is on a drag handle of
 * the current selection. If SetParantObject was called, the picked object becomes a child of that
 * parent, once. Dragging moves the whole object by the mouse delta or moves the grabbed handle,
 * and the change event fires when the left button is released after such a drag.
 */
using System.Drawing;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 选择图元
	/// </summary>
	public class MapSelectOneTool : MapMoveTool
	{
		#region private data
		/// <summary>
		/// Set by any drag that moves or reshapes the selection, and cleared when the change is
		/// reported on release.
		/// </summary>
		private bool objChanged = false;
		#endregion
		protected Dalvelia.Monitor.Frame.MapObject parantObj = null;
		public void SetParantObject(object obj)
		{
			parantObj = (MapObject)obj;
		}
		public MapSelectOneTool() : base()
		{
			toolCursor = Cursors.Default;
		}

		#region 事件响应函数
		public override void HandleMouseDown(object sender, MouseEventArgs e)
		{
			// The base call records downPoint and the handle under it for the previous selection,
			// before the selection below may change.
			base.HandleMouseDown (sender, e);
		
			//选择对象
			if (dragPoint == 0)
			{
				mapContainer.GetSelObject(new Point(e.X,e.Y));
			}

			selObject = mapContainer.SelObject;
			if (selObject == null)
			{
				mapContainer.Cursor = Cursors.SizeAll;		
				return ;
			}
			if (parantObj != null)
			{
				parantObj.AddSubObject(selObject);
			}
			// The parent link is used once: it is cleared after any press that selects an object.
			parantObj = null;
		}
		/// <summary>
		/// The base handler is not called; release only reports a finished move or reshape.
		/// </summary>
		public override void HandleMouseUp(object sender, MouseEventArgs e)
		{
			if ((e.Button == MouseButtons.Left) && (mapContainer.SelObject != null) && objChanged)
			{
				objChanged = false;
				ObjectChanged();
			}
		}
		public override void HandleMouseMove(object sender,MouseEventArgs e)
		{
			
			//设置鼠标指针
			 
			if (mapContainer.HasObject(new Point(e.X,e.Y)))
			{
				mapContainer.Cursor = Cursors.Hand;
			}
			else
			{
				mapContainer.Cursor = Cursors.Default;
			}
			
			//鼠标移动时代表元初始化为空的鼠标形态
			if (selObject == null)
			{	
				if (e.Button == MouseButtons.Left)
				{
					mapContainer.Cursor = Cursors.SizeAll;
					int dx = e.X - downPoint.X;
					int dy = e.Y - downPoint.Y;
					// Unlike MapMoveTool, no 5-pixel threshold applies here, so every left-button
					// move pans.
					float ox = dx*mapContainer.CurLayerScale+mapContainer.OrignPos.X;
					float oy = dy*mapContainer.CurLayerScale+mapContainer.OrignPos.Y;
					mapContainer.OrignPos = new PointF(ox,oy);
					downPoint.X = e.X;
					downPoint.Y = e.Y;
				}
				else
				{
					mapContainer.Cursor = Cursors.Default;
				}
			}
			else
			{
				//当鼠标移动在拖拽点上面的时候，改变鼠标形状
				if (0 != selObject.HintTest(new Point(e.X,e.Y)))
				{
					mapContainer.Cursor = Cursors.SizeAll;
				}

				if (e.Button == MouseButtons.Left)
				{
					selObject.ShowSubLine = false;
					//当鼠标按下的地方没有找到代表元时候，响应选择图元时候
					if (dragPoint == 0)
					{
						
						mapContainer.Cursor = Cursors.Default;
						int dx = e.X - downPoint.X;//向右为正
						int dy = e.Y - downPoint.Y;//向下为正
						selObject.MoveTo(dx,dy);
						downPoint.X = e.X;
						downPoint.Y = e.Y;
						objChanged = true;
					}
					else//按下鼠标的时候找到该图元，则响应拖拽该图元
					{
						if (selObject != null)
						{
							selObject.MovePointTo(dragPoint,new Point(e.X,e.Y));
							objChanged = true;
						}
					}
				}
			}
		}
		#endregion
	}
}
