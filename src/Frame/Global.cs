using System.Drawing;

namespace Dalvelia.Monitor.Frame
{
	/// <summary>
	/// 鼠标事件类型，绘制工具把每个鼠标事件交给正在绘制的图元
	/// </summary>
	public enum MouseEvent
	{
		MouseDown,
		MouseUp,
		MouseMove,
		MouseMoveWithDown,
		MouseDbClick
	}

	/// <summary>
	/// 图元绘制完成
	/// </summary>
	public delegate void DrawFinish(object sender);

	/// <summary>
	/// 公用函数
	/// </summary>
	public class Global
	{
		/// <summary>
		/// 点是否在矩形内
		/// </summary>
		public static bool PointInRect(Point p, Rectangle rect)
		{
			return rect.Contains(p);
		}
	}
}
