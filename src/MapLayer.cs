/*
 * Keeps one map layer: an ordered list of map objects, a background colour, an optional image and
 * a size, and renders them. List order is drawing order, so index 0 is drawn first and lies at the
 * bottom, while hit testing walks the list from the end. Scale and origin set on the layer are
 * pushed to every object on it. Draw refreshes an off-screen bitmap when bFirst is set, then
 * paints the visible client area directly; DynaImage exposes that bitmap.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using Dalvelia.Monitor.Frame;
using Dalvelia.Monitor.Common;
using System.Windows.Forms;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 地图单个图元的定义
	/// </summary>
	/// 
	[Serializable()]
	public class MapLayer : ISerializable
	{	
		/// <summary>
		/// Raised by DeleteCurrentObj and DeleteDrawObj for the objects they delete.
		/// </summary>
		public event ObjectDelete OnObjectDelete;

		/// <summary>
		/// A new layer starts at 800x600 and scale 1, with origin (0,0) and the default Color, and
		/// with bFirst set so the first Draw builds the bitmap.
		/// </summary>
		public MapLayer(string key,string name)
		{
			this.key = key;
			this.name = name;
			this.arObject = new ArrayList();
			this.scaling = 1;
			this.bFirst = true;
			this.layerWidth = 800;
			this.layerHeight = 600;
		}

		/// <summary>
		/// Reads the keys written by GetObjectData; clientBmp is left null, so the first Draw
		/// recreates the bitmap.
		/// </summary>
		public MapLayer(SerializationInfo info, StreamingContext context)
		{
			this.layerWidth = info.GetInt32("LayerWidth");
			this.layerHeight = info.GetInt32("LayerHeight");
			this.color = (Color)info.GetValue("LayerColor",typeof(Color));
			this.backImage = (Image)info.GetValue("LayerImage",typeof(Image));
			this.arObject = (ArrayList)info.GetValue("LayerArObject",typeof(ArrayList));
			this.name = info.GetString("LayerName");
			this.key = info.GetString("LayerKey");
			this.imgScale = info.GetInt32("LayerImageScale");
			this.scaling = 1;
			this.bFirst = true;
		}

		//图元保存时的比例和原点作废，读出后取本层的
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			this.LayerScale = scaling;
			this.LayerOrignPos = orignPos;
		}
	
		public Color BackColor
		{
			get
			{
				return color;
			}
			set
			{
				color = value;
			}
		
		}

		public int Width
		{
			get
			{
				return layerWidth;
			}
			set
			{
				// Rebuilds the cached bitmap only when one exists, so an unrendered layer stays
				// lazy until Draw; the new one is drawn on the next Draw.
				layerWidth = value;
				if (clientBmp != null)
				{
					bFirst = true;
					clientBmp.Dispose();
					clientBmp = new Bitmap(layerWidth,layerHeight);
				}
			}
		}
		/// <summary>
		/// Same rebuild as Width: the bitmap is recreated at the new size only if one already
		/// exists.
		/// </summary>
		public int Height
		{
			get
			{
				return layerHeight;
			}
			set
			{
				layerHeight = value;
				if (clientBmp != null)
				{
					bFirst = true;
					clientBmp.Dispose();
					clientBmp = new Bitmap(layerWidth,layerHeight);
				}
			}
		}

		public Image DynaImage
		{
			get
			{
				return clientBmp;
			}
		}
		/// <summary>
		/// Stores a clone, so the layer keeps its own copy; setting bFirst makes the next Draw
		/// repaint the bitmap with it.
		/// </summary>
		public Image BackImage
		{
			get
			{
				return backImage;
			}
			set
			{
				bFirst = true;
				if (value != null)
				{
					backImage = (Image)(value.Clone());
				}
				else
				{
					backImage = null;
				}
			}
		}		
		
		/// <summary>
		/// With 0, the background is drawn at its natural size from the top-left corner. Any other
		/// value stretches it to the layer size in the bitmap and, on screen, draws the part of it
		/// offset by the origin.
		/// </summary>
		public int ImageScale
		{
			get
			{
				return imgScale;
			}
			set
			{
				imgScale = value;
			}
		}

		/// <summary>
		/// The setter copies the value to every object already on the layer; objects added later
		/// through AddMapObj keep their own ObjScale.
		/// </summary>
		public float LayerScale
		{
			get
			{
				return scaling;
			}
			set
			{
				scaling = value;
				for (int i = 0; i < arObject.Count; i++)
				{
					MapObject obj = (MapObject)arObject[i];
					obj.ObjScale = value;
				}
			}
		}
	
		public PointF LayerOrignPos
		{
			get
			{
				return orignPos;
			}
			set
			{
				orignPos = value;
				int i;
				for (i = 0; i < arObject.Count; i++)
				{
					MapObject obj = (MapObject)arObject[i];
					obj.ObjOrignPos = value;
				}
			}
		}

		/// <summary>
		/// Returns the live list, not a copy, so a caller's changes alter membership and drawing
		/// order directly.
		/// </summary>
		public ArrayList GetMapObject()
		{
			return arObject;
		}

		public void SetInterface(IMap map,IResource res,IDBEngine db)
		{
			for (int i = 0; i < arObject.Count; i++)
			{
				MapObject obj = (MapObject)arObject[i];
				obj.SetInterface(map,res,db);
			}
		}
		#region 地图操作函数

		/// <summary>
		/// Returns 0 for an empty layer or when no id is above 0; ids 3, 7 and 5 give 7.
		/// </summary>
		public int GetMaxObjId()
		{
			int maxId = 0;

			for (int i = 0; i < arObject.Count; i++)
			{
				MapObject obj = (MapObject)arObject[i];
				if (maxId < obj.ObjectId)
				{
					maxId = obj.ObjectId;
				}
			}
			return maxId;
		}

		/// <summary>
		/// Copies the Position of the first object with this id; if none matches, x and y are left
		/// untouched and false is returned.
		/// </summary>
		public bool GetObjPos(int id,ref int x,ref int y)
		{
			bool bSuc = false;
			for (int i = 0; i < arObject.Count; i++)
			{
				MapObject obj = (MapObject)arObject[i];
				if (id == obj.ObjectId)
				{
					x = obj.Position.X;
					y = obj.Position.Y;
					bSuc = true;
					break;
				}
			}
			return bSuc;
		}

		/// <summary>
		/// Moves the object one place toward index 0, for example from 3 to 2; at index 0 nothing
		/// changes.
		/// </summary>
		public void ObjectMoveDown(MapObject obj)
		{
			int index = arObject.IndexOf(obj);
			if (index == 0)//最底层
			{
				return;
			}

			arObject.Remove(obj);
			arObject.Insert(index-1,obj);
			obj.NeedRepaint();
		}
		/// <summary>
		/// With [a,b,c,d,e] and c at 2, Remove gives [a,b,d,e] and Insert at 3 gives [a,b,d,c,e],
		/// so c swaps with its upper neighbour; at the last index nothing changes.
		/// </summary>
		public void ObjectMoveUp(MapObject obj)
		{
			int index = arObject.IndexOf(obj);
			if ((arObject.Count - 1)== index)//最顶层
			{
				return;
			}

			arObject.Remove(obj);
			arObject.Insert(index+1,obj);
			obj.NeedRepaint();
		}
		public void ObjectMoveBottom(MapObject obj)
		{
			arObject.Remove(obj);
			arObject.Insert(0,obj);
			obj.NeedRepaint();
		}
		public void ObjectMoveTop(MapObject obj)
		{
			arObject.Remove(obj);
			// After Remove, Count is the end of the list, so this Insert appends.
			arObject.Insert(arObject.Count,obj);
			obj.NeedRepaint();
		}

		/// <summary>
		/// Walks from the last object to the first so the topmost object under the point wins;
		/// returns null when no object contains it.
		/// </summary>
		public MapObject GetHint(Point p)
		{
			MapObject retObj = null;

			for (int i = arObject.Count - 1; i >= 0; i--)
			{
				MapObject obj = (MapObject)arObject[i];
				if (obj.PointInObject(p))
				{
					retObj = obj;
					break;
				}
			}
			return retObj;
		}
		public void SetControl(Control ctrl)
		{
			for (int i = 0; i < arObject.Count; i++)
			{
				MapObject obj = (MapObject)arObject[i];
				obj.SetControl(ctrl);
			}
		}
		public string LayerName
		{
			get
			{
				return name;
			}
			set
			{
				name = value;
			}
			
			
		}
		public string LayerKey
		{
			get
			{
				return key;
			}
			set
			{
				key = value;
			}
			
		}
		#endregion
		#region 地图对象回调函数
		/// <summary>
		/// Scale and origin are view state and are not saved: a loaded layer starts at scale 1 and
		/// LoadFromStream centres it again.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("LayerWidth",layerWidth) ;
			info.AddValue("LayerHeight",layerHeight) ;
			info.AddValue("LayerColor",color) ;
			info.AddValue("LayerImage",backImage) ;
			info.AddValue("LayerArObject",arObject) ;
			info.AddValue("LayerName",this.LayerName) ;
			info.AddValue("LayerKey",this.LayerKey) ;
			info.AddValue("LayerImageScale",imgScale) ;
		}

		/// <summary>
		/// 增加、删除图元对象
		/// </summary>
		/// <param name="obj"></param>
		public void AddMapObj(MapObject obj)
		{
			arObject.Add(obj);
		}
		/// <summary>
		/// Children are only detached by clearing ParentObj and stay on the layer, whereas
		/// DeleteDrawObj removes them too. Nothing happens when BeforeDelete returns false.
		/// </summary>
		public void DeleteCurrentObj(MapObject obj)
		{
			if (obj.BeforeDelete())
			{
				// 删除子图元对象
				if (obj.HasChild)
				{
					for (int i = obj.subObjArray.Count-1;i>=0; i--)
					{
						MapObject item = (MapObject)obj.subObjArray[i];
						item.ParentObj = null;
					}
				}
				obj.RemoveParantObj();
				arObject.Remove(obj);
				if (OnObjectDelete != null)
				{
					OnObjectDelete(obj);
				}
				
			}
		}
		/// <summary>
		/// Deletes the object together with its children, recursing into children that have their
		/// own, and reports each removed child that was on the layer.
		/// </summary>
		public void DeleteDrawObj(MapObject obj)
		{
			if (obj.BeforeDelete())
			{
				// 删除子图元对象
				if (obj.HasChild)
				{
					// Counts down because each item is removed from subObjArray inside the loop;
					// counting up would skip the entry after every removal.
					for (int i = obj.subObjArray.Count-1; i >= 0; i--)
					{
						MapObject item = (MapObject)obj.subObjArray[i];
						if (item.HasChild)
						{
							DeleteDrawObj(item);
						}
						// A child deleted above with its own children has been reported already.
						bool onLayer = arObject.Contains(item);
						arObject.Remove(item);
						obj.subObjArray.Remove(item);
						if (OnObjectDelete != null && onLayer)
						{
							OnObjectDelete(item);
						}
					}
				}
				obj.RemoveParantObj();
				arObject.Remove(obj);
				if (OnObjectDelete != null)
				{
					OnObjectDelete(obj);
				}
			}
		}
		/// <summary>
		/// rect is the visible area used to cull objects; cltWidth and cltHeight size the
		/// background fill. In edit mode the bitmap is rebuilt on every call.
		/// </summary>
		public void Draw(Graphics graph, Rectangle rect, int cltWidth, int cltHeight, bool canEdit)
		{
			if (canEdit)
			{
				bFirst = true;
			}
			int i;
		
			MapObject obj;
			// The bitmap is rebuilt only when bFirst is set: by the constructors, by a size or
			// background change, by edit mode, or from outside, since the field is public.
			if (bFirst)//增量绘地图
			{
				bFirst = false;
				Brush brushBK = new SolidBrush(color);
				
				if (clientBmp == null)
				{
					clientBmp = new Bitmap(layerWidth,layerHeight);
				}
				Graphics graphic = Graphics.FromImage(clientBmp);
				graphic.FillRectangle(brushBK, orignPos.X, orignPos.Y, layerWidth, layerHeight);
				brushBK.Dispose();
				if (backImage != null)
				{
					if (imgScale == 0)
					{
						graphic.DrawImage(backImage,0,0);
					}
					else
					{
						graphic.DrawImage(backImage,orignPos.X,orignPos.Y,layerWidth,layerHeight);
					}
				}
				for (i = 0; i < arObject.Count;i++)
				{
					obj = (MapObject)arObject[i];
					obj.Draw(graphic);
				}
				graphic.Dispose();
			}			
			
			Brush brush = new SolidBrush(color);
			// 划背部
			graph.FillRectangle(brush,0,0,cltWidth,cltHeight);
			brush.Dispose();
			if (backImage != null)
			{
				if (imgScale == 0)
				{
					graph.DrawImage(backImage,0,0);
				}
				else
				{
					Rectangle rectImage = new Rectangle(0,0,cltWidth,cltHeight);

					graph.DrawImage(backImage, rectImage, 
						-orignPos.X,-orignPos.Y,cltWidth,cltHeight,
						GraphicsUnit.Pixel);
				}
				
			}
			for (i = 0; i < arObject.Count;i++)
			{
				obj = (MapObject)arObject[i];
				float x1=0,y1=0,x2=0,y2=0;
				int cx1=0,cy1=0,cx2=0,cy2=0;

				// Each object's bounds are converted by its own WindowToView, and the object is
				// drawn only if that rectangle meets rect.
				obj.GetRealRect(out x1,out y1,out x2,out y2);

				obj.WindowToView(x1,y1,ref cx1,ref cy1);
				obj.WindowToView(x2,y2,ref cx2,ref cy2);

				Rectangle rectSel = new Rectangle(cx1,cy1,cx2 - cx1,cy2 - cy1);
				//从左上角开始画

				if (rect.IntersectsWith(rectSel))//如果该图元在界面显示内部
				{
					obj.Draw(graph);
				}
			}

			GC.Collect();
		}

		/// <summary>
		/// Matches by ObjectId, not by reference, so another instance with the same id counts as
		/// present; null gives false.
		/// </summary>
		public bool InMapLayer(MapObject obj)
		{
			if (obj == null)
			{
				return false;
			}
			bool bret = false;
			foreach (MapObject item in arObject)
			{
				if (item.ObjectId == obj.ObjectId)
				{
					bret = true;
					break;
				}
			}
			return bret;
		}
		#endregion
		#region private data
		private String name;//图层的名字
		private String key;//图层的关键字，用于查询和删除相应的图层
		private int layerWidth;
		private int layerHeight;
		public Color color = default(Color);
		private int imgScale;
		private Image backImage;
		/// <summary>
		/// Cached rendering of the whole layer, created by Draw at layerWidth by layerHeight and
		/// replaced by the Width and Height setters.
		/// </summary>
		private Image clientBmp;
		/// <summary>
		/// Being public, it can be set from outside to make the next Draw rebuild clientBmp.
		/// </summary>
		public bool bFirst;
		private float scaling;
		private PointF orignPos;
		
		private ArrayList arObject;		
		#endregion
	}
}
