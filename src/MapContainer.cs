/*
 * Hosts an editable map view as a Windows Forms control. A MapData holds named MapLayer objects
 * and an index from object ID to layer; one layer at a time is current, and it is the one painted,
 * edited, zoomed and hit-tested. Mouse events go first to the installed MapTool, while Delete and
 * the arrow keys are handled here. Edits set attribChanged, so the next Paint sends a navigator
 * thumbnail through OnMapChange. SetInterface stores the map, resource and database interfaces and
 * pushes them down to every layer; a paste calls it again so the new object receives them.
 */
using System;
using System.Collections;
using System.IO;
using System.Drawing;
using System.Data;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// Control that owns the layer collection, tracks the current layer and the single selected
	/// object, and turns input into calls on the layer, the objects and the tool.
	/// </summary>
	[Serializable()]
	public class MapContainer:System.Windows.Forms.Control
	{
		/// <summary>
		/// Interfaces kept so that newly added or pasted objects and all layers can be given them
		/// through SetInterface; iMap also supplies the ID for pasted objects.
		/// </summary>
		private Dalvelia.Monitor.Frame.IMap iMap;
		private Dalvelia.Monitor.Common.IDBEngine iDBEngine;
		private Dalvelia.Monitor.Common.IResource iResource;
		/// <summary>
		/// Shows the hovered object's Hint text while ShowHint is on; its delays are set in the
		/// constructor.
		/// </summary>
		private ToolTip toolTip;
		/// <summary>
		/// Installed editing tool; it receives the mouse-down, move, up and double-click events
		/// after this control's own handling.
		/// </summary>
		private MapTool mapTool;
		/// <summary>
		/// The one selected object, or null. Most style properties and the move, mirror, order and
		/// delete commands act on it.
		/// </summary>
		private Dalvelia.Monitor.Frame.MapObject selObject;
		/// <summary>
		/// Size in pixels of the thumbnail built by GetMapImage; changed through SetNavigatorSize.
		/// </summary>
		private int navWidth = 200;
		private int navHeight = 150;
		/// <summary>
		/// Pending-change flag. Setters and commands raise it, and Paint clears it after sending
		/// the thumbnail through OnMapChange.
		/// </summary>
		private bool attribChanged = false;
		//剪贴板中图元的格式
		System.Windows.Forms.DataFormats.Format clipboardFormat=System.Windows.Forms.DataFormats.GetFormat("Lady");
		//一组 MapLayer
		private MapData mapData = new MapData();
		/// <summary>
		/// Current layer, null until CreateMapLayer, ShowFirstLayer or GoToMapLayer picks one.
		/// NewMap clears it, and DelMapLayer clears it when the current layer is removed and no
		/// other layer is left.
		/// </summary>
		private MapLayer mapLayer = null;
		/// <summary>
		/// Default styles used when nothing is selected. The setters store clones here; NewMap
		/// restores these defaults.
		/// </summary>
		private Font curFont = new Font("宋体",9);
		private Brush curBrush = new SolidBrush(Color.Black);
		private Pen curPen = new Pen(Color.Black);
		private Image curImage = null;
		/// <summary>
		/// Default image paste style, stored with CurImage; NewMap and AddObject reset it to 1.
		/// </summary>
		private int imageStyle = 1;

		/// <summary>
		/// When set together with a selection, the next added object becomes a child of the
		/// selected object.
		/// </summary>
		private bool isSubObj = false;
		private bool moveSubObject = true;
		private bool showHint = true;
		/// <summary>
		/// While true, OnRightMouseDown and OnMouseDoubleClick are not raised.
		/// </summary>
		private bool drawing = false;
		/// <summary>
		/// One-shot flag: after the next addObject it clears itself and isSubObj, so only one
		/// object is attached as a child.
		/// </summary>
		public bool bSetChildObj = false;
		public event RightMouseDown OnRightMouseDown;
		public event MouseDoubleClick OnMouseDoubleClick;
		public event ObjectSelected OnObjectSelected;
		public event ViewChange OnViewChange;
		public event OriginChange OnOriginChange;
		public event MapChange OnMapChange;
		public event LayerSwitch OnLayerSwitch;
		/// <summary>
		/// Reads the flag from the selected object when there is one, else the container default.
		/// The setter writes both.
		/// </summary>
		public bool MoveSubObject
		{
			get
			{
				if(selObject == null)
				{
					return moveSubObject;
				}
				else
				{
					return selObject.MovSubObj;
				}
			}
			set
			{
				if(selObject != null)
				{
					selObject.MovSubObj = value;
				}
				moveSubObject = value;
			}
		}
		public bool ShowHint
		{
			get{return showHint;}
			// Changing the flag drops any tooltip currently registered, so a stale hint does not
			// stay after hints are turned off.
			set
			{
				showHint = value;
				this.toolTip.RemoveAll();
			}
		}
		public bool AttribChange
		{
			set{attribChanged = value;}
		}

		//两个标志属性
		private bool editStatus = true;
		//扩展功能20040902
		public bool Drawing
		{
			get{return drawing;}
			set{drawing=value;}
		}
		public bool IsSubObj
		{
			get{return isSubObj;}
			set{isSubObj=value;}
		}
		/// <summary>
		/// 元素贴入方式
		/// </summary>
		public int ImageStyle 
		{
			// Stored as the default; when an object is selected it is also applied to that object
			// and marked as a pending change.
			set
			{
				imageStyle = value;
				if(selObject != null)
				{
					attribChanged = true;
					selObject.ImageStyle = value;
				}
			}
			get{return imageStyle;}
		}
		public Image CurImage
		{
			get{return curImage;}
			// Stored as the default that AddObject gives new objects, and applied to the selected
			// object if there is one.
			set
			{
				curImage = value;
				if(selObject != null)
				{
					attribChanged = true;
					selObject.DrawImage = value;
				}
			}
		}
		/// <summary>
		/// Raises the layer scale by 0.1 up to a cap of 5; for example 4.95 becomes 5, and a scale
		/// already at 5 returns without a repaint.
		/// </summary>
		public void ZoomOut()
		{
			if(mapLayer.LayerScale >= 5)
			{
				return;
			}
			mapLayer.LayerScale = Math.Min(5,mapLayer.LayerScale + 0.1f);
			this.Invalidate();
		}

		/// <summary>
		/// Lowers the layer scale by 0.1 down to a floor of 0.1; for example 0.15 becomes 0.1.
		/// Needs a current layer.
		/// </summary>
		public void ZoomIn()
		{
			if(mapLayer.LayerScale <= 0.1)
			{
				return;
			}
			mapLayer.LayerScale = Math.Max(0.1f,mapLayer.LayerScale - 0.1f);
			this.Invalidate();
		}
		/// <summary>
		/// Toggles whether the selected object draws its sub-object lines.
		/// </summary>
		public void DispSubDev()
		{
			if(selObject != null)
			{
				selObject.ShowSubLine = !selObject.ShowSubLine;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Puts the selected object on the clipboard under the custom format. Passing true keeps
		/// the data after the application exits, which relies on the object being serializable.
		/// </summary>
		public void Copy()
		{
			if (this.selObject != null)
			{
				DataObject theData = new DataObject(clipboardFormat.Name, this.selObject);
				Clipboard.SetDataObject(theData, true);

			}
		}
		/// <summary>
		/// Copies first, so the clipboard still holds the object after the delete. The delete may
		/// ask about children and can be cancelled.
		/// </summary>
		public void Cut()
		{
			this.Copy();
			this.DeleteSelectedObject();
		}
		/// <summary>
		/// Pastes a clipboard object into the current layer. It is offset by 2,2 so it does not
		/// cover the source, gets a fresh ID from iMap, loses its children and parent link, and
		/// then receives the interfaces again. Any exception ends the paste silently, including the
		/// null reference thrown when the clipboard holds no object of this format.
		/// </summary>
		public void Parse()
		{
			try
			{
				IDataObject iData = Clipboard.GetDataObject();
				Dalvelia.Monitor.Frame.MapObject obj= (Dalvelia.Monitor.Frame.MapObject) (iData.GetData(clipboardFormat.Name));
				System.Drawing.PointF pointf = obj.ObjOrignPos;
				pointf.X += 2;
				pointf.Y += 2;
				obj.ObjOrignPos = pointf;
				obj.ObjectId = iMap.CurrentObjId;
				if(obj.subObjArray != null)
					obj.subObjArray.Clear();
				obj.ParentObj = null;
				this.addObject(obj);
				this.SetInterface(iMap,iResource,iDBEngine);
				this.attribChanged = true;
				this.Invalidate();
			}
			catch
			{
				return;
			}
		}
		/// <summary>
		/// Mirrors the selected object horizontally. No repaint is requested here; the flag only
		/// marks the change.
		/// </summary>
		public void MirrorH()
		{
			if(selObject != null)
			{
				this.attribChanged = true;
				selObject.MirrorH();
			}
		}
		public void MirrorV()
		{
			if(selObject != null)
			{
				this.attribChanged = true;
				selObject.MirrorV();
			}
		}
		/// <summary>
		/// The four order commands ask the current layer to move the selected object one step or to
		/// the end of the drawing order. They need both a selection and a current layer.
		/// </summary>
		public void ObjectMoveDown()
		{
			if(selObject != null && mapLayer != null)
			{
				this.attribChanged = true;
				mapLayer.ObjectMoveDown(selObject);
			}
		}
		public void ObjectMoveUp()
		{
			if(selObject != null && mapLayer != null)
			{
				this.attribChanged = true;
				mapLayer.ObjectMoveUp(selObject);
			}
		}
		public void ObjectMoveBottom()
		{
			if(selObject != null && mapLayer != null)
			{
				this.attribChanged = true;
				mapLayer.ObjectMoveBottom(selObject);
			}
		}
		public void ObjectMoveTop()
		{
			if(selObject != null && mapLayer != null)
			{
				this.attribChanged = true;
				mapLayer.ObjectMoveTop(selObject);
			}
		}
		//主要是针对文字
		public Brush DrawBrush
		{
			// Returns the selected object's brush when there is one, otherwise the default. The
			// setter clones the value, so the default and the object never share the caller's
			// instance.
			get
			{
				if(selObject != null)
				{
					return selObject.DrawBrush;
				}
				else
				{
					return curBrush;
				}
			}
			set
			{
				curBrush = (Brush) value.Clone();
				if(selObject != null)
				{
					attribChanged = true;
					selObject.DrawBrush = (Brush) value.Clone();
				}
			}
		}
   
		/// <summary>
		/// Handler for a layer's OnObjectDelete. It drops the ID from the ID-to-layer index so that
		/// GetLayerDevPos no longer finds the object.
		/// </summary>
		private void ObjectDelete(Dalvelia.Monitor.Frame.MapObject obj)
		{
			mapData.htIDLayer.Remove(obj.ObjectId);
		}
		/// <summary>
		/// Deletes the selection. If the object has children, a Yes/No/Cancel box (default No)
		/// decides: Yes deletes the object with its children, No deletes only the object, and
		/// Cancel leaves everything, including the selection, unchanged.
		/// </summary>
		public void DeleteSelectedObject()
		{
			if(selObject != null)
			{
				//不是直接操作的与其并列的对象
				System.Windows.Forms.DialogResult rst;
				if(selObject.subObjArray.Count > 0)
				{
					rst = MessageBox.Show("是否同时删除子图素？","提示",MessageBoxButtons.YesNoCancel,MessageBoxIcon.Question,MessageBoxDefaultButton.Button2);
					//有子元素并且要删除子元素
					if(System.Windows.Forms.DialogResult.Yes == rst)
					{
						mapLayer.DeleteDrawObj(selObject);
					}
					//有子元素但是不删除子元素，仅仅删除当前元素
					else if(System.Windows.Forms.DialogResult.No == rst)
					{
						mapLayer.DeleteCurrentObj(selObject);
					}
					//不删除操作
					else
					{
						return;
					}
				}
				else
				{
					//没有子元素，删除当前元素
					mapLayer.DeleteCurrentObj(selObject);
				}
				// Reached only after a delete; the selection is cleared so later commands do not
				// act on the removed object.
				this.selObject = null;
				this.attribChanged = true;
				this.Invalidate();
			}
		}
		/// <summary>
		/// Same pattern as DrawBrush: read from the selection when present; writes clone into both
		/// the default and the selected object.
		/// </summary>
		public Font DrawFont
		{
			get
			{
				if(selObject != null)
				{
					return selObject.DrawFont;
				}
				else
				{
					return curFont;
				}
			}
			set
			{
				curFont = (Font) value.Clone();
				if(selObject != null)
				{
					attribChanged = true;
					selObject.DrawFont = (Font) value.Clone();
				}
			}
		}
		/// <summary>
		/// Read from the selection when present. The setter stores a clone as the default and
		/// passes the value to the selected object.
		/// </summary>
		public Pen DrawPen
		{
			get
			{
				if(selObject != null)
				{
					return selObject.DrawPen;
				}
				else
				{
					return curPen;
				}
			}
			set
			{
				curPen = (Pen) value.Clone();
				if(selObject != null)
				{
					attribChanged = true;
					selObject.DrawPen = value;
				}
			}
		}
		/// <summary>
		/// True in edit mode. False switches to browse mode, where clicks select directly and the
		/// Delete and arrow keys are not handled here.
		/// </summary>
		public bool EditStatus
		{
			get{return editStatus;}
			set{editStatus = value;}
		}
		//地图编辑器使用的属性
	
		public Dalvelia.Monitor.Frame.MapObject SelObject
		{
			get{return selObject;}
			set{selObject = value;}
		}
		//地图层原点
		public PointF OrignPos
		{
			get
			{
				if(mapLayer != null)
				{
					return mapLayer.LayerOrignPos;
				}
				else
				{
					return new PointF(0,0);
				}
			}
			set
			{
				if(mapLayer != null)
				{
					if(this.Width>=mapLayer.Width || this.Right>=value.X+mapLayer.Width || this.Left<=value.X)
					{
						value.X=mapLayer.LayerOrignPos.X;
					}
					if(this.Height>=mapLayer.Height || this.Bottom>=value.Y+mapLayer.Height || this.Top<=value.Y)
					{
						value.Y=mapLayer.LayerOrignPos.Y;
					}
					mapLayer.LayerOrignPos = value;
					this.Invalidate();
					if(OnOriginChange != null)
					{
						OnOriginChange((int)OrignPos.X,(int)OrignPos.Y);
					}
				}
			}
		}
		/// <summary>
		/// Scale of the current layer; without a layer it reads 1.0 and writes are ignored.
		/// </summary>
		public float CurLayerScale
		{
			get
			{
				if(mapLayer == null)
				{
					return 1.0f;
				}
				return mapLayer.LayerScale;
			}
			set
			{
				if(mapLayer != null)
				{
					mapLayer.LayerScale = value;
				}
			}
		}

		//删除layer中的所有MapObjec
		public void NewMap()
		{
			mapData.htIDLayer.Clear();
			mapData.htLayers.Clear();
			this.mapLayer = null;
			this.curBrush = new SolidBrush(Color.Black);
			this.curFont = new Font("宋体", 9);
			this.curPen = new Pen(Color.Black);
			this.curImage = null;
			this.imageStyle = 1;
			this.Invalidate();
		}
		//取得HINT字符串,hint用作字串
		private Dalvelia.Monitor.Frame.MapObject GetHint(Point p)
		{
			if(mapLayer != null)
			{
				return mapLayer.GetHint(p);
			}
			else 
			{
				return null;
			}
		}

		/// <summary>
		/// Handler for the tool's OnObjectChange event; sends a fresh thumbnail with the layer
		/// size. Assumes a current layer.
		/// </summary>
		public void ObjectChange()
		{
			if(this.OnMapChange != null)
			{
				this.OnMapChange(this.GetMapImage(),this.mapLayer.Width,this.mapLayer.Height);
			}
		}
		/// <summary>
		/// Forwarded to the tool so that it can end the drawing operation started for the sender.
		/// </summary>
		public void DrawFinish(object sender)
		{
			this.mapTool.DrawFinish(sender);
		}
		/// <summary>
		/// Binds the object to this control, optionally attaches it as a child of the selection,
		/// indexes its ID under the current layer and adds it to that layer. Needs a current layer.
		/// </summary>
		private void addObject(Dalvelia.Monitor.Frame.MapObject mapObject)
		{
			mapObject.SetControl(this);
			//扩展功能20040818
			if(this.SelObject != null && isSubObj)
			{
				mapObject.ParentObj = this.SelObject;
				this.SelObject.subObjArray.Add(mapObject);
			}
			if(this.bSetChildObj)
			{
				this.bSetChildObj = false;
				this.isSubObj  = false;
			}
			mapData.htIDLayer.Add(mapObject.ObjectId,mapLayer);
			//modified 20040702
			mapLayer.AddMapObj(mapObject);
			//modified 20040702
			this.Invalidate();
		}

		/// <summary>
		/// Adds a new object to the current layer with fixed default font, pen, brush and image
		/// style, the layer's origin and scale, and the current image. The object is added only if
		/// PreCreate returns true. A failed cast or any other exception is shown in a message box,
		/// and the method returns false, as it does without a layer.
		/// </summary>
		public bool AddObject(object obj)
		{
			if(mapLayer != null)
			{
				try
				{
					Dalvelia.Monitor.Frame.MapObject mapObject = (Dalvelia.Monitor.Frame.MapObject) obj;
					//init mapobject properties
					mapObject.DrawFont = new Font("宋体", 9);
					mapObject.DrawPen = new Pen(Color.Black);
					mapObject.DrawBrush = new SolidBrush(Color.Black);
					mapObject.ImageStyle = 1;
					mapObject.ObjOrignPos = mapLayer.LayerOrignPos;
					mapObject.ObjScale = mapLayer.LayerScale;
					mapObject.DrawImage = curImage;

					mapObject.SetInterface(iMap,iResource,iDBEngine);
					if(mapObject.PreCreate())
					{
						addObject(mapObject);
						return true;
					}
				}
				catch (Exception ex)
				{
					MessageBox.Show(ex.ToString( )) ;
				}
			}
			return false;
		}

		//设置各接口，并传递给每个layer
		public void SetInterface(Dalvelia.Monitor.Frame.IMap map,Dalvelia.Monitor.Common.IResource res,Dalvelia.Monitor.Common.IDBEngine db)
		{
			iMap = map;
			iResource = res;
			iDBEngine = db;
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				layer.SetInterface(map,res,db);
			}
		}
		
		//取得此MapContainer最大的objectid
		public int GetMaxObjId()
		{
			int maxId = 0;
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				if(maxId < layer.GetMaxObjId())
				{
					maxId = layer.GetMaxObjId();
				}
			}
			return maxId;
		}


		//maptool安装到容器上
		public void SetMapTool(MapTool mapTool)
		{
			this.mapTool = mapTool;
			//调用tool的mapcontrol设置tool的mapcontrol属性
			if(mapTool != null)
			{
				mapTool.SetMapContrainer(this);
				mapTool.OnObjectChange +=new ObjectChange(this.ObjectChange);
				this.Cursor = mapTool.ToolCursor;
			}
		}
		//为每个layer的onobjectdelete事件添加处理
		public void AddLayerObjDeleEvent()
		{
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				layer.OnObjectDelete += new ObjectDelete(ObjectDelete);
			}
		}
		//显示第一个MapLayer
		public void ShowFirstLayer()
		{
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				this.mapLayer = layer;
				this.Invalidate();
				return;
			}
		}
		//set control for map objects
		//加载图形数据后执行此操作
		public void SetControl()
		{
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				layer.SetControl(this);
			}
		}


		/// <summary>
		/// Double buffering avoids flicker, and ResizeRedraw repaints the whole control on resize.
		/// Tooltips appear after 100 ms and hide after 1000 ms.
		/// </summary>
		public MapContainer()
		{
			//设置控件样式，双缓冲让控件重绘速度加快，改变大小时重绘
			SetStyle(ControlStyles.DoubleBuffer,true);			
			SetStyle(ControlStyles.ResizeRedraw,true);			
			toolTip = new ToolTip();
			toolTip.AutoPopDelay = 1000;
			toolTip.InitialDelay = 100;
			toolTip.ReshowDelay = 500;
			toolTip.ShowAlways = true;
			
			InitializeComponent();
		}
		/// <summary>
		/// Sets the size of the thumbnail that later change notifications will produce.
		/// </summary>
		public void SetNavigatorSize(int width,int height)
		{
			this.navHeight = height;
			this.navWidth = width;
		}
		//把图素限制到MapContainer范围内
		private Image GetMapImage()
		{
			int imgLeft = 0;
			int imgTop = 0;
			int imgWidth = this.navWidth;
			int imgHeight = this.navHeight;
			Image img = new Bitmap(navWidth,navHeight);
			Graphics grap = Graphics.FromImage(img);
			if(mapLayer.Width<this.Width && mapLayer.Height>=this.Height)
			{
				imgLeft = (int)(mapLayer.LayerOrignPos.X*((float)navWidth/Width));
				imgWidth = (int)(mapLayer.Width*((float)navWidth/Width));
			}	
			else if(mapLayer.Width > this.Width && mapLayer.Height < this.Height)
			{
				imgTop = (int)(mapLayer.LayerOrignPos.Y*((float)navHeight/Height));
				imgHeight = (int)(mapLayer.Height*((float)navHeight/Height));
			}
			else if(mapLayer.Width<this.Width && mapLayer.Height<this.Height)
			{
				imgLeft = (int)(mapLayer.LayerOrignPos.X*((float)navWidth/Width));
				imgTop = (int)(mapLayer.LayerOrignPos.Y*((float)navHeight/Height));
				imgWidth = (int)(mapLayer.Width*((float)navWidth/Width));
				imgHeight = (int)(mapLayer.Height*((float)navHeight/Height));
			}
			Brush brush = new SolidBrush(Color.Gray);
			grap.FillRectangle(brush,0,0,this.navWidth,this.navHeight);
			grap.DrawImage(this.mapLayer.DynaImage,imgLeft,imgTop,imgWidth,imgHeight);
			brush.Dispose();
			grap.Dispose();
			return img;
		}
		/// <summary>
		/// Copies the named layer's size, background and image style into the ref arguments; with
		/// an unknown key they stay unchanged.
		/// </summary>
		public void GetAttrib(string key,ref int width,ref int height,ref Image img,ref Color backcolor,ref int imgStyle)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[key];
			if(layer != null)
			{
				width = layer.Width;
				height = layer.Height;
				img = layer.BackImage;
				backcolor = layer.BackColor;
				imgStyle = layer.ImageScale;
			}
		}
		/// <summary>
		/// Applies the size and background settings to the named layer, re-centers it, marks the
		/// change and reports the new origin. An unknown key does nothing.
		/// </summary>
		public void SetAttrib(string key,int width,int height,Image img,Color backcolor,int imgStyle)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[key];
			if(layer != null)
			{
				layer.LayerKey = key;
				layer.Height = height;
				layer.Width = width;
				layer.BackColor = backcolor;
				layer.BackImage = img;
				layer.ImageScale = imgStyle;
				Center();
				this.Invalidate();
				attribChanged = true;
				Center();
				if(OnOriginChange != null)
				{
					OnOriginChange((int)OrignPos.X,(int)OrignPos.Y);
				}
			}
		}
		/// <summary>
		/// Adds a layer under the key and makes it current. Its delete event is wired at once so
		/// that the ID index stays in step.
		/// </summary>
		public bool CreateMapLayer(string layerKey,string layerName)
		{
			MapLayer layer= new MapLayer(layerKey,layerName);
			mapData.htLayers.Add(layerKey,layer);
			mapLayer = layer;
			//设置layer事件
			layer.OnObjectDelete += new ObjectDelete(ObjectDelete);
			this.Invalidate();
			return true;
		}
		/// <summary>
		/// Sets the current layer's origin directly, without the limits of the OrignPos setter and
		/// without raising OnOriginChange.
		/// </summary>
		public bool MoveMapLayer(int newX,int newY)
		{
			mapLayer.LayerOrignPos = new Point(newX,newY);
			this.Invalidate();
			return true;
		}
		/// <summary>
		/// Removes the layer. If it was the current one, the first remaining layer becomes current
		/// and is drawn once with bFirst set. Returns true only when such a replacement was chosen,
		/// so removing a non-current layer returns false.
		/// </summary>
		public bool DelMapLayer(string layerKey)
		{
			bool ret = false;
			mapData.htLayers.Remove(layerKey);
			if(layerKey == mapLayer.LayerKey)
			{
				this.mapLayer = null;
				foreach(MapLayer l in mapData.htLayers.Values)
				{
					mapLayer  = l;
					mapLayer.bFirst = true;
					Graphics graph = this.CreateGraphics();
					mapLayer.Draw(graph,new Rectangle(0,0,l.Width,l.Height),this.Width,this.Height,this.editStatus);
					graph.Dispose();
					ret = true;
					break;
				}
			}
			return ret;
		}
		//返回layer的图片和layer的orignpos
		public void GetMapImage(ref Image image,ref int posLeft,ref int posTop)
		{
			if(mapLayer != null)
			{
				image = mapLayer.DynaImage;
				posLeft = (int)mapLayer.LayerOrignPos.X;
				posTop = (int)mapLayer.LayerOrignPos.Y;
			}
		}
		public void GetMapImage(ref Image img,ref int width,ref int height,ref int x,ref int y)
		{
			if(mapLayer != null)
			{
				img = mapLayer.DynaImage;
				width = mapLayer.Width;
				height = mapLayer.Height;
				x = (int)mapLayer.LayerOrignPos.X;
				y = (int)mapLayer.LayerOrignPos.Y;
			}
		}
		
			
		/// <summary>
		/// Moves the origin of any layer by key, current or not.
		/// </summary>
		public bool MoveMapLayer(string layerKey,Point pos)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[layerKey];
			layer.LayerOrignPos = pos;
			this.Invalidate();
			return true;
		}
		//如果newkey存在，返回false，不存在返回true
		public bool RenameMapLayerID(string oldKey,string newKey)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[oldKey];
			if(mapData.htLayers.ContainsKey(newKey))
			{
				return false;
			}
			try
			{
				layer.LayerKey = newKey;
				//删除旧的名称
				mapData.htLayers.Remove(oldKey);
				//增加新的名称
				mapData.htLayers.Add(newKey,layer);
			}
			catch(Exception e)
			{
				MessageBox.Show(e.ToString());
				return false;
			}
			return true;
		}
		/// <summary>
		/// Changes only the display name; the key used by the tables stays the same.
		/// </summary>
		public bool RenameMapLayer(string layerKey,string newName)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[layerKey];
			layer.LayerName = newName;
			return true;
		}
		/// <summary>
		/// Switches the current layer and marks a change so that the next paint sends the new
		/// thumbnail.
		/// </summary>
		public bool GoToMapLayer(string layerKey)
		{
			MapLayer layer = (MapLayer)this.mapData.htLayers[layerKey];
			this.mapLayer = layer;
			this.attribChanged = true;
			this.Invalidate();
			return true;
		}
		//返回layerkey:layername
		public string GoToMapLayerByID(int ID)
		{
			bool have = false;
			MapLayer layer = null;
			Dalvelia.Monitor.Frame.MapObject obj = null;
			foreach(MapLayer l in mapData.htLayers.Values)
			{
				ArrayList al = l.GetMapObject();
				for(int i=0;i<al.Count; i++)
				{
					Dalvelia.Monitor.Frame.MapObject o = (Dalvelia.Monitor.Frame.MapObject)al[i];
					if(o.ObjectId == ID)
					{
						have = true;
						layer = l;
						obj = o;
						// The break leaves only the inner loop, so the scan goes on through later
						// layers, and a later match replaces an earlier one.
						break;
					}
				}
			}
			if(!have)
			{
				return "";
			}
			this.mapLayer = layer;
			this.attribChanged = true;
			this.Invalidate();
            //layerKey,layerName
            if (OnLayerSwitch != null)
            {
                this.OnLayerSwitch(layer.LayerKey);
            }
			//设置被选中的元素
			SetSelObject(obj);
			//图素显示到当前屏幕
			ShowSelObject(obj);
			return layer.LayerKey + ":" + layer.LayerName;	
		}
		//获取图素在某个容器中的layerkey和位置
		public bool GetLayerDevPos(int ID,ref string layerKey,ref int x,ref int y)
		{
			MapLayer layer = (MapLayer)mapData.htIDLayer[ID];
			layerKey = layer.LayerKey;
			return layer.GetObjPos(ID,ref x,ref y);
		}
		//return layerKey:layerName
		public string[] GetLayerInfo()
		{
			string[] info = new string[mapData.htLayers.Count];
			int i = 0;
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer l = (MapLayer)it.Value;
				info[i] = l.LayerKey + ":" + l.LayerName;
				i++;
			}
			return info;
		}

		//mapcontainer的drawhandler,draw event,paint event
		private void InitializeComponent()
		{
			//
			// MapContainer
			//
			this.BackColor = System.Drawing.Color.Gray;
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.MapContainer_KeyPress);
			this.Resize += new System.EventHandler(this.MapContainer_Resize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MapContainer_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.MapContainer_Paint);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MapContainer_KeyDown);
			this.DoubleClick += new System.EventHandler(this.MapContainer_DoubleClick);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MapContainer_MouseMove);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MapContainer_MouseDown);

		}

		/// <summary>
		/// Draws the current layer with anti-aliasing, limited to the clip rectangle. A pending
		/// change is reported here, after drawing, so the thumbnail shows the updated image.
		/// </summary>
		private void MapContainer_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{	
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			if(mapLayer != null)
			{
				mapLayer.Draw(e.Graphics,e.ClipRectangle,this.Width,this.Height,editStatus);
			}
			if(attribChanged && mapLayer != null)
			{
				if(this.OnMapChange != null)
				{
					this.OnMapChange(this.GetMapImage(),this.mapLayer.Width,this.mapLayer.Height);
				}
				attribChanged = false;
			}
		}
		//居中显示
		private void Center()
		{
			if(mapLayer != null)
			{
				if(mapLayer.Width < this.Width || mapLayer.Height < this.Height )
				{
					//如果layer小于显示层，则进行移动
					int x = this.Width/2 -mapLayer.Width/2;
					int y = this.Height/2 - mapLayer.Height/2;
					mapLayer.LayerOrignPos = new Point(x,y);
				}
				else
				{
					mapLayer.LayerOrignPos = new Point(0,0);
				}
			}
		}
		/// <summary>
		/// True when an object lies under the point on the current layer.
		/// </summary>
		public bool HasObject(Point p)
		{
			if(mapLayer != null)
			{
				if(mapLayer.GetHint(p) == null)
				{
					return false;
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// Replaces the selection with the object under the point, or with null. The object is
		/// marked selected only in edit mode and only when the tool is not a MapCreaterTool.
		/// OnObjectSelected is raised even when nothing is hit.
		/// </summary>
		public void GetSelObject(Point p)
		{
			if(this.selObject != null)
			{
				this.selObject.IsSelected = false;
				this.selObject = null;
			}
			if(mapLayer != null)
			{
				this.selObject = mapLayer.GetHint(p);
			}
			if(this.selObject != null && this.editStatus)
			{
				//相应修改工具不使用此属性20041014
				if(this.mapTool != null && !(this.mapTool is MapCreaterTool))
				{
					this.selObject.IsSelected = true;
				}
			}
			//在page类的事件处理函数中去必然
			if(this.OnObjectSelected != null)
			{
				this.OnObjectSelected(this.selObject);
			}
		}
		//to file 
		public void SaveToStream(Stream stream)
		{
			//序列化mapLayer类
			IFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, this.mapData);
		}
		//from file
		//从文件加载图形信息，执行反序列hua任务需要重设的属性
		public void LoadFromStream(Stream stream)
		{
			try
			{
			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = new MapDataBinder();
			mapData = (MapData) formatter.Deserialize(stream);
			//重设越限显示地图中元素的是否显示的属性
			//1.设置idlayer
			this.mapData.MakeIDLayer();
			//2.设置第一个layer为显示的layer
			this.ShowFirstLayer();
			//3 并且启动删除layer中map object的设置
			this.AddLayerObjDeleEvent();
			this.SetControl();
			this.Center();
			this.attribChanged = true;
			}
			catch(Exception)
			{
				MessageBox.Show("解析图形数据失败！","加载图形失败",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return ;
			}
		}

		#region private property

		/// <summary>
		/// In browse mode this control selects the object under the cursor; in edit mode the tool
		/// does the selecting. A right click then reports the selection, unless drawing is in
		/// progress.
		/// </summary>
		private void MapContainer_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point cur_point = new Point(e.X,e.Y);
			//信息浏览的时候直接选择，编辑的时候在maptool中选择
			if(!this.editStatus)
			{
				GetSelObject(cur_point);
			}
			if (mapTool != null && mapLayer != null)
			{
				mapTool.HandleMouseDown(sender, e);
			}
			if(System.Windows.Forms.MouseButtons.Right == e.Button)
			{
				if(this.OnRightMouseDown != null && this.selObject != null && !this.drawing)
				{
					this.OnRightMouseDown(this.selObject,e.X,e.Y);
				}
			}
		}
		/// <summary>
		/// All objects of every layer combined into one new list.
		/// </summary>
		public ArrayList GetObjects()
		{
			ArrayList objList = new ArrayList();
			IDictionaryEnumerator it = mapData.htLayers.GetEnumerator();
			while(it.MoveNext())
			{
				MapLayer layer = (MapLayer)it.Value;
				objList.AddRange(layer.GetMapObject());
			}
			return objList;	
		}

		//显示HINT字符串onhintchange
		private void MapContainer_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			//disp hint 
			//fix bug 会不断的闪烁 20040830
			if(mapLayer != null)
			{
				Point cur = new Point(e.X,e.Y);
				Dalvelia.Monitor.Frame.MapObject obj = mapLayer.GetHint(cur);
				if(showHint)
				{
					if(obj != null)
					{
						//会闪烁的话
						if(obj.Hint != this.toolTip.GetToolTip(this))
						{
							this.toolTip.SetToolTip(this,obj.Hint);
						}
					}
					else
					{
						//支持不全
						this.toolTip.RemoveAll();
					}
				}
			}	

			if (mapTool != null)
			{
				mapTool.HandleMouseMove(sender, e);
			}
		
		}

		/// <summary>
		/// Only the tool reacts to mouse release.
		/// </summary>
		private void MapContainer_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (mapTool != null)
			{
				mapTool.HandleMouseUp(sender, e);
			}
		}

		/// <summary>
		/// On resize the tool's selection is cleared, the layer origin is reset and the layer is
		/// re-centered, and listeners get the new view size. Nothing happens without a layer.
		/// </summary>
		private void MapContainer_Resize(object sender, System.EventArgs e)
		{
			//center the map layer
			if(mapLayer != null)
			{
				//当窗体为IDLE状态的时候出现empty reference的错误
				if(mapTool != null)
				{
					mapTool.selObject = null;
				}
				mapLayer.LayerOrignPos = new Point(0,0);
				Center();
				if(OnViewChange != null)
				{
					OnViewChange(this.Width,this.Height);
				}
			}
		}

		/// <summary>
		/// The tool handles the double-click first; then OnMouseDoubleClick is raised for the
		/// selection if the user is not drawing.
		/// </summary>
		private void MapContainer_DoubleClick(object sender, System.EventArgs e)
		{
			if (mapTool != null)
			{
				mapTool.HandleDbClick(sender);
			}
			if(this.OnMouseDoubleClick != null && this.SelObject != null && !this.drawing)
			{
				this.OnMouseDoubleClick(this.selObject);
			}
		}

		private void MapContainer_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{		
		}

		/// <summary>
		/// Writes the key code to the console.
		/// </summary>
		private void MapContainer_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			Console.WriteLine(e.KeyValue);
		}

		/// <summary>
		/// In edit mode this control takes Delete and the arrow keys, with or without Ctrl.
		/// Returning true keeps them from the form, for example from focus navigation. Arrows move
		/// the selection 1 pixel, or 5 with Ctrl: Ctrl+Up clears the Control bit so that key
		/// becomes Up and step becomes 5. Every other key goes to the base handling.
		/// </summary>
		protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
		{
			//非编辑状态下跳过
			if(!this.editStatus)
			{
				return base.ProcessCmdKey(ref msg,keyData);
			}
			if(Keys.Delete == keyData)
			{
				DeleteSelectedObject();
			}
			if(this.selObject != null)
			{
				int step = 1;
				Keys key = keyData;
					
				if((keyData & Keys.Control) == Keys.Control)
				{
					step = 5;
					key = keyData^Keys.Control;
				}

				if(Keys.Up == key)
				{
					selObject.MoveTo(0,-step);
				}
				if(Keys.Down == key)
				{
					selObject.MoveTo(0,step);
				}
				if(Keys.Right == key)
				{
					selObject.MoveTo(step,0);
				}
				if(Keys.Left == key)
				{
					selObject.MoveTo(-step,0);
				}
			}
			//只有删除键和方向键由地图处理，其他键交给窗体
			Keys arrow = keyData & ~Keys.Control;
			if(Keys.Delete == keyData || Keys.Up == arrow || Keys.Down == arrow || Keys.Right == arrow || Keys.Left == arrow)
			{
				return true;
			}
			return base.ProcessCmdKey(ref msg,keyData);
		}
		//register and call processcmd function
		//设置当前选择项目，用于按钮操作的时候设置当前选择的对象
		public void SetSelObject(Dalvelia.Monitor.Frame.MapObject obj)
		{
			if(obj == null)
			{
				return;
			}
			if(!mapLayer.InMapLayer(obj))
			{
				return;
			}
			//取消前一个选择
			if(this.selObject != null)
			{
				this.selObject.IsSelected = false;
			}
			this.selObject = obj;
			this.selObject.IsSelected = true;
		}
		//保证被选择图素在屏幕范围内，如果不在机械中心显示
		public void ShowSelObject(Dalvelia.Monitor.Frame.MapObject obj)
		{
			if(obj == null)
			{
				return;
			}
			float l,t,r,b;
			obj.GetRealRect(out l,out t,out r,out b);
			Point center = new Point((int)((l+r)/2),(int)((t+b)/2));
			//displayed area (if don't contain then set as center)
			float leftShown = 0- this.OrignPos.X;
			float topShown = 0 - this.OrignPos.Y;
			Rectangle shownRect = new Rectangle((int)leftShown,(int)topShown,this.Width,this.Height);
			if(Dalvelia.Monitor.Frame.Global.PointInRect(center,shownRect))
			{
				return;
			}
			//需要移动的距离，为什么负数表示应该向哪个方向移动
			Point move = new Point((int)OrignPos.X,(int)OrignPos.Y);
			//x的范围
			if(center.X < leftShown)
			{
				move.X += (int)(leftShown - center.X);
				if(center.X > Width/2)
				{
					move.X += Width/2;
				}
				else
				{
					move.X += center.X;
				}
			}
			else 
			{
				float rightShown = center.X - leftShown - this.Width;
				if(rightShown > 0)
				{
					move.X -= (int)rightShown;
					if((mapLayer.Width - center.X) > Width/2)
					{
						move.X -= Width/2;
					}
					else
					{
						move.X -= mapLayer.Width - center.X;
					}
				}
				else
				{
					//不需要处理
				}
			}
			// The vertical case mirrors the horizontal one, with Height, topShown and the layer
			// height.
			if(center.Y < topShown)
			{
				move.Y += (int)(topShown - center.Y);
				if(center.Y > Height/2)
				{
					move.Y += Height/2;
				}
				else
				{
					move.Y += center.Y;
				}
			}
			else 
			{
				float bottomShown = center.Y - topShown - this.Height;
				if(bottomShown > 0)
				{
					move.Y -= (int)bottomShown;
					if((mapLayer.Height - center.Y) > Height/2)
					{
						move.Y -= Height/2;
					}
					else
					{
						move.Y -= mapLayer.Height - center.Y;
					}
				}
				else
				{
					//不需要处理
				}
			}
			// The origin is applied directly, so it is not limited by the OrignPos setter.
			this.MoveMapLayer(move.X,move.Y);
		}
		#endregion

	}
}
