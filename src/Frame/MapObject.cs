/*
 * Models one map element as a rectangle given by two corner points kept in map coordinates.
 * Drawing, hit testing and editing convert those points to view coordinates with the element's own
 * ObjScale and ObjOrignPos. Mouse input fed through AddPoint sets the corners and raises
 * OnDrawFinish on release, after which the editing methods move one corner or the whole rectangle.
 * Elements form a tree through subObjArray and ParentObj, and moving and drawing can follow that
 * tree. Style setters invalidate the control given by SetControl, and serialization hooks keep the
 * non-serialized pen and brush as colours and a width.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Dalvelia.Monitor.Common;

namespace Dalvelia.Monitor.Frame
{
	/// <summary>
	/// 地图图元：两个角点决定的矩形，点保存为地图坐标。
	/// 视图坐标 = 地图坐标 / ObjScale + ObjOrignPos。
	/// 其它程序集中的图元类型可以从它派生。
	/// </summary>
	[Serializable()]
	public class MapObject
	{
		#region 属性
		/// <summary>
		/// Marked so handlers are not written when the element is serialized; a loaded element
		/// starts with no handlers.
		/// </summary>
		[field: NonSerialized]
		public event DrawFinish OnDrawFinish;
		public int ObjectId
		{
			get
			{
				return objectId;
			}
			set
			{
				objectId = value;
			}
		}
		public MapObject ParentObj
		{
			get
			{
				return parentObj;
			}
			set
			{
				parentObj = value;
			}
		}
		public bool HasChild
		{
			get
			{
				return subObjArray.Count > 0;
			}
		}
		public bool MovSubObj
		{
			get
			{
				return movSubObj;
			}
			set
			{
				movSubObj = value;
			}
		}
		public bool ShowSubLine
		{
			get
			{
				return showSubLine;
			}
			set
			{
				showSubLine = value;
				this.NeedRepaint();
			}
		}
		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				isSelected = value;
				this.NeedRepaint();
			}
		}
		public PointF ObjOrignPos
		{
			get
			{
				return objOrignPos;
			}
			set
			{
				// Unlike the style setters, changing the origin or the scale does not call
				// NeedRepaint, so whoever sets them has to trigger the repaint.
				objOrignPos = value;
			}
		}
		public float ObjScale
		{
			get
			{
				return objScale;
			}
			set
			{
				objScale = value;
			}
		}
		public Pen DrawPen
		{
			get
			{
				return drawPen;
			}
			set
			{
				drawPen = value;
				this.NeedRepaint();
			}
		}
		public Brush DrawBrush
		{
			get
			{
				return drawBrush;
			}
			set
			{
				drawBrush = value;
				this.NeedRepaint();
			}
		}
		public Font DrawFont
		{
			get
			{
				return drawFont;
			}
			set
			{
				drawFont = value;
				this.NeedRepaint();
			}
		}
		public Image DrawImage
		{
			get
			{
				return drawImage;
			}
			set
			{
				drawImage = value;
				this.NeedRepaint();
			}
		}
		/// <summary>
		/// 0：原始大小画在左上角，其它：拉伸到整个矩形
		/// </summary>
		public int ImageStyle
		{
			get
			{
				return imageStyle;
			}
			set
			{
				imageStyle = value;
				this.NeedRepaint();
			}
		}
		public string Hint
		{
			get
			{
				return hint;
			}
			set
			{
				hint = value;
				this.NeedRepaint();
			}
		}
		//外接矩形的左上角（地图坐标）
		public Point Position
		{
			get
			{
				float l,t,r,b;
				this.GetRealRect(out l,out t,out r,out b);
				return new Point((int)l,(int)t);
			}
		}
		#endregion

		#region 接口、控件
		/// <summary>
		/// Virtual so a derived element can react when it receives the host's interfaces; the base
		/// only stores them in the protected fields.
		/// </summary>
		public virtual void SetInterface(IMap map,IResource res,IDBEngine db)
		{
			iMap = map;
			iResource = res;
			iDBEngine = db;
		}
		public void SetControl(Control ctrl)
		{
			control = ctrl;
		}
		public void NeedRepaint()
		{
			// Without a control, style changes and edits are still stored but nothing is
			// invalidated.
			if (control != null)
			{
				control.Invalidate();
			}
		}
		#endregion

		#region 父子图元
		public void AddSubObject(MapObject obj)
		{
			// Links both ways: the child is listed here and points back through ParentObj.
			subObjArray.Add(obj);
			obj.ParentObj = this;
			this.NeedRepaint();
		}
		public void RemoveParantObj()
		{
			if (parentObj != null)
			{
				// Removes this element from the parent's list and clears the back link, so
				// HasChild on the parent turns false once its last child leaves.
				parentObj.subObjArray.Remove(this);
				parentObj = null;
			}
		}
		#endregion

		#region 坐标
		public void WindowToView(float x,float y,ref int cx,ref int cy)
		{
			// Map to view: divide by the scale, then add the origin. With scale 2 and origin
			// (100,50), map point (40,20) gives view (120,60); the int cast truncates toward zero.
			cx = (int)(x / objScale + objOrignPos.X);
			cy = (int)(y / objScale + objOrignPos.Y);
		}
		protected PointF ViewToWindow(Point p)
		{
			// Inverse of WindowToView: view (120,60) with scale 2 and origin (100,50) gives back
			// map (40,20).
			return new PointF((p.X - objOrignPos.X) * objScale,(p.Y - objOrignPos.Y) * objScale);
		}
		public virtual void GetRealRect(out float l,out float t,out float r,out float b)
		{
			// Corners may be stored in either order, so the bounds take the min and max on each
			// axis; corners (110,60) and (10,10) give 10,10,110,60.
			l = Math.Min(points[0].X,points[1].X);
			t = Math.Min(points[0].Y,points[1].Y);
			r = Math.Max(points[0].X,points[1].X);
			b = Math.Max(points[0].Y,points[1].Y);
		}
		protected Rectangle GetViewRect()
		{
			float l,t,r,b;
			int x1 = 0,y1 = 0,x2 = 0,y2 = 0;
			this.GetRealRect(out l,out t,out r,out b);
			this.WindowToView(l,t,ref x1,ref y1);
			this.WindowToView(r,b,ref x2,ref y2);
			return new Rectangle(x1,y1,x2 - x1,y2 - y1);
		}
		#endregion

		#region 绘制
		public virtual bool PreCreate()
		{
			return true;
		}
		public virtual bool BeforeDelete()
		{
			return true;
		}
		/// <summary>
		/// 按下定两个角点，拖动改变第二个角点，放开完成绘制
		/// </summary>
		public virtual void AddPoint(Point p,MouseEvent e)
		{
			// A press sets both corners to the same point, so the rectangle is empty until the
			// first drag.
			if (e == MouseEvent.MouseDown)
			{
				points[0] = this.ViewToWindow(p);
				points[1] = points[0];
			}
			else if (e == MouseEvent.MouseMoveWithDown)
			{
				points[1] = this.ViewToWindow(p);
				this.NeedRepaint();
			}
			else if (e == MouseEvent.MouseUp)
			{
				points[1] = this.ViewToWindow(p);
				this.NeedRepaint();
				// Only the release reports completion, telling handlers that the element is
				// finished.
				if (OnDrawFinish != null)
				{
					OnDrawFinish(this);
				}
			}
		}
		public virtual void Draw(Graphics g)
		{
			// Painted in order: image, border, hint text, corner handles when selected, then lines
			// from this centre to each child's centre.
			Rectangle rect = this.GetViewRect();
			if (drawImage != null)
			{
				if (imageStyle == 0)
				{
					g.DrawImage(drawImage,rect.X,rect.Y);
				}
				else
				{
					g.DrawImage(drawImage,rect);
				}
			}
			g.DrawRectangle(drawPen,rect);
			if (hint != "")
			{
				g.DrawString(hint,drawFont,drawBrush,rect.X,rect.Y);
			}
			int x = 0,y = 0;
			if (isSelected)
			{
				for (int i = 0; i < points.Length; i++)
				{
					this.WindowToView(points[i].X,points[i].Y,ref x,ref y);
					// Each handle is a black square 2*HandleSize = 6 pixels wide, centred on a
					// corner.
					g.FillRectangle(Brushes.Black,x - HandleSize,y - HandleSize,HandleSize * 2,HandleSize * 2);
				}
			}
			if (showSubLine)
			{
				foreach (MapObject obj in subObjArray)
				{
					Rectangle sub = obj.GetViewRect();
					// Each child is placed by its own view rectangle, so it uses its own scale and
					// origin.
					g.DrawLine(drawPen,rect.X + rect.Width / 2,rect.Y + rect.Height / 2,sub.X + sub.Width / 2,sub.Y + sub.Height / 2);
				}
			}
		}
		#endregion

		#region 编辑（视图坐标）
		public virtual bool PointInObject(Point p)
		{
			// Rectangle.Contains counts the left and top edges but not the right and bottom ones.
			return this.GetViewRect().Contains(p);
		}
		/// <summary>
		/// 返回鼠标下拖拽点的序号（从1开始），没有则为0
		/// </summary>
		public virtual int HintTest(Point p)
		{
			int x = 0,y = 0;
			for (int i = 0; i < points.Length; i++)
			{
				this.WindowToView(points[i].X,points[i].Y,ref x,ref y);
				// A corner counts as hit within HandleSize pixels on both axes, a 7 by 7 square;
				// where the two squares overlap, the first corner wins.
				if (Math.Abs(p.X - x) <= HandleSize && Math.Abs(p.Y - y) <= HandleSize)
				{
					return i + 1;
				}
			}
			return 0;
		}
		public virtual void MovePointTo(int point,Point p)
		{
			// point is the 1-based number from HintTest, so 1 or 2 addresses a corner.
			points[point - 1] = this.ViewToWindow(p);
			this.NeedRepaint();
		}
		public virtual void MoveTo(int dx,int dy)
		{
			for (int i = 0; i < points.Length; i++)
			{
				// View deltas become map deltas by multiplying by the scale: dx 5 at scale 2 moves
				// the corners 10 map units.
				points[i].X += dx * objScale;
				points[i].Y += dy * objScale;
			}
			if (movSubObj)
			{
				foreach (MapObject obj in subObjArray)
				{
					// Each child gets the same view delta, scaled by its own ObjScale, and
					// recurses into its own children only while its own movSubObj is set.
					obj.MoveTo(dx,dy);
				}
			}
			this.NeedRepaint();
		}
		public virtual void MirrorH()
		{
			this.Mirror(true);
		}
		public virtual void MirrorV()
		{
			this.Mirror(false);
		}
		//关于自身中心镜像；图片可能与其它图元共用，翻转副本
		private void Mirror(bool horizontal)
		{
			float l,t,r,b;
			this.GetRealRect(out l,out t,out r,out b);
			for (int i = 0; i < points.Length; i++)
			{
				if (horizontal)
				{
					// Reflects across the centre line: with l=10 and r=110, x=10 becomes 110 and
					// x=110 becomes 10, so the bounds stay the same.
					points[i].X = l + r - points[i].X;
				}
				else
				{
					points[i].Y = t + b - points[i].Y;
				}
			}
			if (drawImage != null)
			{
				drawImage = (Image)drawImage.Clone();
				drawImage.RotateFlip(horizontal ? RotateFlipType.RotateNoneFlipX : RotateFlipType.RotateNoneFlipY);
			}
			this.NeedRepaint();
		}
		#endregion

		#region 序列化
		//Pen 和 Brush 不能序列化，只保存颜色和宽度，读出后重建
		[OnSerializing]
		private void OnSerializing(StreamingContext context)
		{
			// Runs before writing and copies the pen colour and width into serialized fields. A
			// brush that is not a SolidBrush leaves brushColor at its last value.
			penColor = drawPen.Color;
			penWidth = drawPen.Width;
			SolidBrush solid = drawBrush as SolidBrush;
			if (solid != null)
			{
				brushColor = solid.Color;
			}
		}
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			// After reading, the pen and brush are rebuilt from the saved values. Font and image
			// come back as serialized fields, while the control and interfaces stay null until
			// they are set again.
			drawPen = new Pen(penColor,penWidth);
			drawBrush = new SolidBrush(brushColor);
		}
		#endregion

		#region private data
		private const int HandleSize = 3;
		private int objectId;
		private MapObject parentObj;
		/// <summary>
		/// Public and serialized, so saving an element also saves its children; parentObj is
		/// serialized as well.
		/// </summary>
		public ArrayList subObjArray = new ArrayList();
		private bool movSubObj = true;
		private bool showSubLine;
		private bool isSelected;
		//两个角点（地图坐标）
		private PointF[] points = new PointF[2];
		private PointF objOrignPos;
		private float objScale = 1;
		[NonSerialized]
		private Pen drawPen = new Pen(Color.Black);
		[NonSerialized]
		private Brush drawBrush = new SolidBrush(Color.Black);
		/// <summary>
		/// These three fields only carry pen and brush values through serialization and are not
		/// updated when DrawPen or DrawBrush change.
		/// </summary>
		private Color penColor;
		private float penWidth;
		private Color brushColor = Color.Black;
		private Font drawFont = new Font("宋体",9);
		private Image drawImage;
		private int imageStyle = 1;
		private string hint = "";
		[NonSerialized]
		private Control control;
		[NonSerialized]
		protected IMap iMap;
		[NonSerialized]
		protected IResource iResource;
		[NonSerialized]
		protected IDBEngine iDBEngine;
		#endregion
	}
}
