/*
 * Pans the map. While the left button drags over empty space, the container's origin shifts by the
 * mouse delta times the current layer scale. With an object selected, moving only turns off the
 * object's sub line.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;
namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 移动地图
	/// </summary>
	public class MapMoveTool : MapTool
	{
		public MapMoveTool()
		{
		}

		#region 消息响应函数
		public override void HandleMouseDown(object sender, MouseEventArgs e)
		{
			base.HandleMouseDown (sender, e);
			if (selObject == null)
			{		
				mapContainer.Cursor = Cursors.SizeAll;
			}
		}
		public override void HandleMouseMove(object sender,MouseEventArgs e)
		{
			base.HandleMouseMove (sender, e);

			//鼠标移动时代表元初始化为空的鼠标形态
			mapContainer.Cursor = Cursors.Default;
		
			if (selObject == null)
			{
				if (e.Button == MouseButtons.Left)
				{
					mapContainer.Cursor = Cursors.SizeAll;
					int dx = e.X - downPoint.X;
					int dy = e.Y - downPoint.Y;
					//容错设置
					if (Math.Abs(dx) <= 5 && Math.Abs(dy) <= 5)
					{
						return;
					}

					float ox = dx*mapContainer.CurLayerScale+mapContainer.OrignPos.X;
					float oy = dy*mapContainer.CurLayerScale+mapContainer.OrignPos.Y;
					mapContainer.OrignPos = new PointF(ox,oy);
					downPoint.X = e.X;
					downPoint.Y = e.Y;
				
				}
				return ;				
			}		
			else
			{
				if (selObject.ShowSubLine)
				{
					selObject.ShowSubLine = false;
				}
			}
		}
		#endregion
	}
}
