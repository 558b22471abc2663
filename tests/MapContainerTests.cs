/*
 * Drives a shown MapContainer through MapFixture the way a user would, raising mouse and key
 * events. The tests check element bounds in map coordinates, layer settings, raised events and the
 * navigator image. Most tests draw elements with the draw tool, select them with the select tool
 * and then call container methods. Each test starts from the fixture's 400 by 300 view with layer
 * "L1".
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;
using Xunit;

namespace Dalvelia.Monitor.Map.Tests
{
	/// <summary>
	/// One test for each of the container's features, each through a shown MapContainer.
	/// </summary>
	public class MapContainerTests
	{
		/// <summary>
		/// Sorts in place and returns the same array, so the tests do not depend on the order of
		/// the layer list.
		/// </summary>
		private static string[] Sorted(string[] info)
		{
			Array.Sort(info);
			return info;
		}

		[Fact]
		public void Layers()
		{
			using (MapFixture f = new MapFixture())
			{
				Assert.True(f.Map.CreateMapLayer("L2","Layer 2"));
				f.Paint();
				Image img = null;
				int x = 0,y = 0;
				f.Map.GetMapImage(ref img,ref x,ref y);
				Assert.NotNull(img);
				f.Map.RenameMapLayer("L2","Second");
				Assert.True(f.Map.RenameMapLayerID("L2","K2"));
				// Renaming a key to one that already exists is refused.
				Assert.False(f.Map.RenameMapLayerID("K2","L1"));
				Assert.Equal(new string[] { "K2:Second","L1:Layer 1" },Sorted(f.Map.GetLayerInfo()));
				f.Map.SetAttrib("K2",500,400,new Bitmap(4,4),Color.Blue,1);
				int w = 0,h = 0,style = 0;
				Image back = null;
				Color color = Color.Empty;
				f.Map.GetAttrib("K2",ref w,ref h,ref back,ref color,ref style);
				Assert.Equal(new object[] { 500,400,Color.Blue,1 },new object[] { w,h,color,style });
				Assert.NotNull(back);
				// The first call moves K2, which is current because it was created last, and the
				// second names L1. Each layer keeps its own origin.
				f.Map.MoveMapLayer(-30,-40);
				f.Map.MoveMapLayer("L1",new Point(-5,-6));
				Assert.True(f.Map.GoToMapLayer("L1"));
				Assert.Equal(new PointF(-5,-6),f.Map.OrignPos);
				Assert.True(f.Map.DelMapLayer("L1"));
				Assert.Equal(new string[] { "K2:Second" },f.Map.GetLayerInfo());
				// With L1 gone, K2 is current again and its own origin comes back.
				Assert.Equal(new PointF(-30,-40),f.Map.OrignPos);
				f.Map.OnMapChange += (image,width,height) => {};
				// An unknown key, and a paint afterwards, must not throw.
				f.Map.GoToMapLayer("none");
				f.Invoke("OnPaint",typeof(PaintEventArgs),new PaintEventArgs(f.Map.CreateGraphics(),f.Map.ClientRectangle));
			}
		}

		[Fact]
		public void DrawAnElement()
		{
			using (MapFixture f = new MapFixture())
			{
				Image nav = null;
				f.Map.OnMapChange += (img,w,h) => nav = img;
				f.Map.SetMapTool(new MapCreaterTool(f.Factory));
				// Two drags give two elements with factory ids 1 and 2. The first element's map
				// bounds equal its view corners, which shows scale 1 and origin zero.
				f.Drag(10,20,110,70);
				f.Drag(150,20,200,70);
				ArrayList all = f.Map.GetObjects();
				Assert.Equal(2,all.Count);
				Assert.Equal(new float[] { 10,20,110,70 },MapFixture.Bounds((MapObject)all[0]));
				Assert.Equal(new int[] { 1,2 },new int[] { ((MapObject)all[0]).ObjectId,((MapObject)all[1]).ObjectId });
				Assert.False(f.Map.Drawing);
				Assert.NotNull(nav);
			}
		}

		[Fact]
		public void SelectMoveAndReshape()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				object selected = null;
				f.Map.OnObjectSelected += o => selected = o;
				// A click inside selects the element and raises OnObjectSelected with it.
				f.Select(50,30);
				Assert.Same(obj,selected);
				Assert.True(obj.IsSelected);
				// A drag from inside the body moves the element by (30,20): 10,10,110,60 becomes
				// 40,30,140,80.
				f.Drag(50,30,80,50);
				Assert.Equal(new float[] { 40,30,140,80 },MapFixture.Bounds(obj));
				// The drag starts on the moved second corner (140,80), which hits handle 2, so
				// only that corner goes to (150,100).
				f.Drag(140,80,150,100);
				Assert.Equal(new float[] { 40,30,150,100 },MapFixture.Bounds(obj));
				// Up moves 1 pixel and Ctrl+Right moves 5, giving 45,29,155,99. Ctrl+S is not
				// handled and returns false.
				Assert.True(f.Key(Keys.Up));
				f.Key(Keys.Control | Keys.Right);
				Assert.False(f.Key(Keys.Control | Keys.S));
				Assert.Equal(new float[] { 45,29,155,99 },MapFixture.Bounds(obj));
				f.Key(Keys.Delete);
				Assert.Empty(f.Map.GetObjects());
			}
		}

		[Fact]
		public void PanWithinLimits()
		{
			using (MapFixture f = new MapFixture())
			{
				PointF reported = PointF.Empty;
				f.Map.OnOriginChange += (x,y) => reported = new PointF(x,y);
				f.Map.SetMapTool(new MapMoveTool());
				// The small first move reports no origin change. The release at (150,170) leaves
				// the origin at the full offset (-50,-30) from the press.
				f.Mouse("MouseDown",200,200);
				f.Mouse("MouseMove",195,205);
				Assert.Equal(PointF.Empty,reported);
				f.Mouse("MouseMove",150,170);
				f.Mouse("MouseUp",150,170);
				Assert.Equal(new PointF(-50,-30),f.Map.OrignPos);
				Assert.Equal(new PointF(-50,-30),reported);
				// the 800x600 layer never leaves the 400x300 view's left or right edge
				f.Mouse("MouseDown",100,100);
				// Offsets of +100 and -400 from the press would put the origin at 50 or -450. The
				// origin stays at (-50,-30) rather than being clamped to an edge.
				f.Mouse("MouseMove",200,100);
				f.Mouse("MouseMove",-300,100);
				Assert.Equal(new PointF(-50,-30),f.Map.OrignPos);
				f.Map.SetMapTool(new MapSelectOneTool());
				// With the select tool, a drag on empty space also pans: (-2,-1) takes the origin
				// to (-52,-31).
				f.Drag(200,200,198,199);
				Assert.Equal(new PointF(-52,-31),f.Map.OrignPos);
			}
		}

		[Fact]
		public void ZoomKeepsMapCoordinatesAndBounds()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				// Zooming in keeps the map bounds but widens the view rectangle, so (115,30),
				// beyond the drawn 110, now hits.
				f.Map.ZoomIn();
				Assert.True(obj.PointInObject(new Point(115,30)));
				f.Map.ZoomOut();
				// After one zoom in and two zoom outs, a drag from 10,10 to 120,65 gives map
				// bounds 11,11,132,71.5. This fits scale 1.1 with origin zero: 120*1.1 = 132 and
				// 65*1.1 = 71.5.
				f.Map.ZoomOut();
				Assert.False(obj.PointInObject(new Point(105,30)));
				MapObject zoomed = f.Draw(10,10,120,65);
				Assert.Equal(new float[] { 11,11,132,71.5f },MapFixture.Bounds(zoomed));
				// A hundred steps each way show the scale held between 0.1 and 5.
				for (int i = 0; i < 100; i++)
				{
					f.Map.ZoomIn();
				}
				Assert.Equal(0.1f,f.Map.CurLayerScale);
				for (int i = 0; i < 100; i++)
				{
					f.Map.ZoomOut();
				}
				Assert.Equal(5,f.Map.CurLayerScale);
			}
		}

		[Fact]
		public void StyleGoesToTheSelectedElement()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				f.Select(50,30);
				Bitmap img = new Bitmap(2,2);
				// With an element selected, each style setter on the container also goes to that
				// element.
				f.Map.DrawPen = new Pen(Color.Red,3);
				f.Map.DrawBrush = new SolidBrush(Color.Blue);
				f.Map.DrawFont = new Font(FontFamily.GenericSansSerif,12);
				f.Map.CurImage = img;
				f.Map.ImageStyle = 0;
				f.Map.MoveSubObject = false;
				Assert.Equal(Color.Red,obj.DrawPen.Color);
				Assert.Equal(Color.Blue.ToArgb(),((SolidBrush)obj.DrawBrush).Color.ToArgb());
				Assert.Equal(12,obj.DrawFont.Size);
				Assert.Same(img,obj.DrawImage);
				Assert.Equal(0,obj.ImageStyle);
				Assert.False(obj.MovSubObj);
				Bitmap shot = new Bitmap(400,300);
				f.Map.DrawToBitmap(shot,new Rectangle(0,0,400,300));
				// Pixel (60,10) lies on the top border, now drawn with the red 3-pixel pen.
				Assert.Equal(Color.Red.ToArgb(),shot.GetPixel(60,10).ToArgb());
				// A click on empty space deselects, so the later pen change stays on the container
				// and the element keeps red.
				f.Select(300,250);
				f.Map.DrawPen = new Pen(Color.Green);
				Assert.Equal(Color.Green.ToArgb(),f.Map.DrawPen.Color.ToArgb());
				Assert.Equal(Color.Red,obj.DrawPen.Color);
			}
		}

		[Fact]
		public void ZOrderDecidesTheClick()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject a = f.Draw(10,10,110,60);
				MapObject b = f.Draw(50,30,150,80);
				// Both rectangles cover (80,40); b was drawn later, lies on top and takes the
				// click.
				f.Select(80,40);
				Assert.Same(b,f.Map.SelObject);
				f.Map.SetSelObject(a);
				// Moving a to the top makes it win the same click. GetObjects lists from bottom to
				// top, so the order is b, a, and ObjectMoveUp on the top element changes nothing.
				f.Map.ObjectMoveTop();
				f.Select(80,40);
				Assert.Same(a,f.Map.SelObject);
				f.Map.ObjectMoveUp();
				Assert.Equal(new object[] { b,a },f.Map.GetObjects().ToArray());
				// Moving a to the bottom gives a, b, where ObjectMoveDown changes nothing; one
				// step up then swaps them back.
				f.Map.ObjectMoveBottom();
				f.Map.ObjectMoveDown();
				Assert.Equal(new object[] { a,b },f.Map.GetObjects().ToArray());
				f.Map.ObjectMoveUp();
				Assert.Equal(new object[] { b,a },f.Map.GetObjects().ToArray());
			}
		}

		[Fact]
		public void MirrorAboutItsCentre()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				f.Select(50,30);
				Bitmap img = new Bitmap(2,1);
				img.SetPixel(0,0,Color.Red);
				img.SetPixel(1,0,Color.Blue);
				f.Map.CurImage = img;
				// Mirroring about the centre with l=10 and r=110 sends the first corner (10,10) to
				// (110,10), where handle 1 is now found. The 2 by 1 image flips so that blue comes
				// first.
				f.Map.MirrorH();
				Assert.Equal(1,obj.HintTest(new Point(110,10)));
				Assert.Equal(Color.Blue.ToArgb(),((Bitmap)obj.DrawImage).GetPixel(0,0).ToArgb());
				// Vertically, t=10 and b=60 send (110,10) to (110,60); the bounds never change.
				f.Map.MirrorV();
				Assert.Equal(1,obj.HintTest(new Point(110,60)));
				Assert.Equal(new float[] { 10,10,110,60 },MapFixture.Bounds(obj));
			}
		}

		[Fact]
		public void DeleteTheSelectedElement()
		{
			using (MapFixture f = new MapFixture())
			{
				f.Draw(10,10,110,60);
				f.Select(50,30);
				f.Map.DeleteSelectedObject();
				Assert.Empty(f.Map.GetObjects());
				// Id 1 is no longer found on any layer, so an empty string comes back.
				Assert.Equal("",f.Map.GoToMapLayerByID(1));
			}
		}

		[Fact]
		public void CopyCutAndPaste()
		{
			using (MapFixture f = new MapFixture())
			{
				// TestMap hands out id 42 for pasted elements.
				f.Map.SetInterface(new TestMap(),null,null);
				f.Map.SetAttrib("L1",200,100,null,Color.White,0);
				MapObject obj = f.Draw(110,110,210,160);
				MapObject child = f.Draw(250,110,300,160);
				obj.AddSubObject(child);
				f.Select(150,130);
				// Setting the pen while obj is selected makes obj red before it is copied.
				f.Map.DrawPen = new Pen(Color.Red);
				f.Map.Copy();
				f.Map.Parse();
				ArrayList all = f.Map.GetObjects();
				Assert.Equal(3,all.Count);
				MapObject copy = (MapObject)all[2];
				Assert.NotSame(obj,copy);
				// The paste is a new element with the host's id and the same map bounds and pen,
				// but with no parent or children. Its view rectangle is shifted: it no longer
				// covers (111,111) but does cover (113,113).
				Assert.Equal(42,copy.ObjectId);
				Assert.False(copy.PointInObject(new Point(111,111)));
				Assert.True(copy.PointInObject(new Point(113,113)));
				Assert.Equal(MapFixture.Bounds(obj),MapFixture.Bounds(copy));
				Assert.Equal(Color.Red.ToArgb(),copy.DrawPen.Color.ToArgb());
				Assert.False(copy.HasChild);
				Assert.Null(copy.ParentObj);
				f.Select(275,130);
				// Cutting the selected child leaves obj and the copy, in that order.
				f.Map.Cut();
				Assert.Equal(new object[] { obj,copy },f.Map.GetObjects().ToArray());
			}
		}

		[Fact]
		public void ParentAndChildElements()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject parent = f.Draw(10,10,110,60);
				// DrawChild makes the new element a child of parent, and IsSubObj is off again
				// afterwards.
				MapObject child = f.DrawChild(parent,150,10,200,60);
				Assert.Same(parent,child.ParentObj);
				Assert.False(f.Map.IsSubObj);
				MapObject other = f.Draw(250,10,300,60);
				// SetParantObject on the select tool makes the next clicked element, other, a
				// child of parent, listed after child.
				f.Select(50,30).SetParantObject(parent);
				f.Mouse("MouseDown",275,30);
				Assert.Same(parent,other.ParentObj);
				Assert.Equal(new object[] { child,other },parent.subObjArray.ToArray());
				f.Map.SetSelObject(parent);
				// DispSubDev switches on the lines from parent to its children.
				f.Map.DispSubDev();
				Assert.True(parent.ShowSubLine);
				f.Map.MoveSubObject = true;
				// With MoveSubObject on, a 10-pixel drag of parent moves child from 150 to 160;
				// with it off, the second drag leaves child where it is.
				f.Drag(50,30,60,30);
				Assert.Equal(new float[] { 160,10,210,60 },MapFixture.Bounds(child));
				f.Map.MoveSubObject = false;
				f.Drag(60,30,70,30);
				Assert.Equal(new float[] { 160,10,210,60 },MapFixture.Bounds(child));
				int finished = 0;
				MapCreaterTool tool = new MapCreaterTool(f.Factory);
				tool.OnSubObjectFinished += () => finished++;
				f.Map.SetMapTool(tool);
				MapObject preset = new MapObject();
				// The preset object is used for the next drawing. The two drawings raise
				// OnSubObjectFinished once, and the preset ends up on the layer.
				f.Factory.SetCreateObject(preset);
				f.Drag(10,100,50,150);
				f.Drag(60,100,90,150);
				Assert.Equal(1,finished);
				Assert.Contains(preset,f.Map.GetObjects().ToArray());
			}
		}

		[Fact]
		public void SaveLoadAndNew()
		{
			using (MapFixture f = new MapFixture())
			{
				f.Map.CreateMapLayer("L2","Layer 2");
				f.Map.SetAttrib("L2",1000,800,new Bitmap(8,8),Color.Blue,1);
				MapObject parent = f.Draw(10,10,110,60);
				MapObject child = f.DrawChild(parent,150,10,200,60);
				f.Map.SetSelObject(child);
				f.Map.DrawPen = new Pen(Color.Red,2);
				f.Map.DrawBrush = new SolidBrush(Color.Blue);
				child.Hint = "pump";
				// After zooming and switching back to L1, one more drawing means the saved map
				// holds three elements on two layers.
				f.Map.ZoomOut();
				f.Map.GoToMapLayer("L1");
				f.Draw(20,20,60,60);
				MemoryStream stream = new MemoryStream();
				f.Map.SaveToStream(stream);
				// NewMap clears every layer; loading the stream restores layer names, attributes
				// and the background image.
				f.Map.NewMap();
				Assert.Empty(f.Map.GetLayerInfo());
				stream.Position = 0;
				f.Map.LoadFromStream(stream);
				Assert.Equal(new string[] { "L1:Layer 1","L2:Layer 2" },Sorted(f.Map.GetLayerInfo()));
				int w = 0,h = 0,style = 0;
				Image back = null;
				Color color = Color.Empty;
				f.Map.GetAttrib("L2",ref w,ref h,ref back,ref color,ref style);
				Assert.Equal(new object[] { 1000,800,Color.Blue,1 },new object[] { w,h,color,style });
				Assert.NotNull(back);
				// All three elements come back with 3 as the largest id, and id 2, the child, is
				// found on L2 and selected.
				Assert.Equal(3,f.Map.GetObjects().Count);
				Assert.Equal(3,f.Map.GetMaxObjId());
				Assert.Equal("L2:Layer 2",f.Map.GoToMapLayerByID(2));
				MapObject loaded = f.Map.SelObject;
				// Pen and brush colours come back through the fields stored during serialization,
				// and the parent link and the parent's list come back joined.
				Assert.Equal(new object[] { Color.Red.ToArgb(),Color.Blue.ToArgb(),"pump",1 },
					new object[] { loaded.DrawPen.Color.ToArgb(),((SolidBrush)loaded.DrawBrush).Color.ToArgb(),loaded.Hint,loaded.ParentObj.ObjectId });
				Assert.Contains(loaded,loaded.ParentObj.subObjArray.ToArray());
				Assert.True(loaded.PointInObject(new Point(190,35)));
				f.Paint();
				f.Map.SetMapTool(new MapSelectOneTool());
				// A drag inside the loaded child moves it by (10,10), so editing still works after
				// loading.
				f.Drag(175,35,185,45);
				Assert.Equal(new float[] { 160,20,210,70 },MapFixture.Bounds(loaded));
			}
		}

		[Fact]
		public void FindById()
		{
			using (MapFixture f = new MapFixture())
			{
				f.Map.SetAttrib("L1",1000,800,null,Color.White,0);
				MapObject obj = f.Draw(300,200,380,280);
				f.Map.CreateMapLayer("L2","Layer 2");
				string switched = null;
				f.Map.OnLayerSwitch += key => switched = key;
				// L1 is moved far off to (-600,-500) while L2 is current, so finding id 1 has to
				// switch layers and bring the element into view.
				f.Map.MoveMapLayer("L1",new Point(-600,-500));
				// An unknown id returns an empty string.
				Assert.Equal("",f.Map.GoToMapLayerByID(99));
				Assert.Equal("L1:Layer 1",f.Map.GoToMapLayerByID(1));
				Assert.Equal("L1",switched);
				Assert.Same(obj,f.Map.SelObject);
				Assert.True(obj.IsSelected);
				// The element, map 300,200 to 380,280, now covers the view's centre (200,150).
				Assert.True(obj.PointInObject(new Point(200,150)));
				string layerKey = null;
				int x = 0,y = 0;
				Assert.True(f.Map.GetLayerDevPos(1,ref layerKey,ref x,ref y));
				Assert.Equal("L1",layerKey);
				// GetLayerDevPos gives the layer key and the element's Position, the top-left of
				// its map bounds.
				Assert.Equal(new Point(300,200),new Point(x,y));
				Assert.Equal(1,f.Map.GetMaxObjId());
				f.Map.GoToMapLayer("L2");
				// An element that is not on the current layer cannot be selected, so the old
				// selection stays.
				f.Map.SetSelObject(new MapObject());
				Assert.Same(obj,f.Map.SelObject);
			}
		}

		[Fact]
		public void NavigatorImage()
		{
			using (MapFixture f = new MapFixture())
			{
				f.Map.SetNavigatorSize(100,75);
				f.Map.SetAttrib("L1",200,100,null,Color.White,0);
				Image nav = null;
				Size layer = Size.Empty;
				f.Map.OnMapChange += (img,w,h) =>
				{
					nav = img;
					layer = new Size(w,h);
				};
				f.Paint();
				// The navigator image takes the size set by SetNavigatorSize, and OnMapChange
				// reports the layer's size.
				Assert.Equal(new Size(100,75),nav.Size);
				Assert.Equal(new Size(200,100),layer);
				Image image = null;
				int width = 0,height = 0,x = 0,y = 0;
				f.Map.GetMapImage(ref image,ref width,ref height,ref x,ref y);
				Assert.NotNull(image);
				// The 200 by 100 layer is centred in the 400 by 300 view, so x is (400-200)/2 =
				// 100 and y is (300-100)/2 = 100.
				Assert.Equal(new int[] { 200,100,100,100 },new int[] { width,height,x,y });
			}
		}

		[Fact]
		public void HintsAsToolTips()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				obj.Hint = "pump";
				// toolTip is private, so the test reads it by reflection.
				ToolTip tip = (ToolTip)typeof(MapContainer).GetField("toolTip",System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(f.Map);
				// Hovering with no button shows the element's hint; with ShowHint off, the tip is
				// cleared.
				f.Mouse("MouseMove",50,30,MouseButtons.None);
				Assert.Equal("pump",tip.GetToolTip(f.Map));
				f.Map.ShowHint = false;
				f.Mouse("MouseMove",50,30,MouseButtons.None);
				Assert.Equal("",tip.GetToolTip(f.Map));
			}
		}

		[Fact]
		public void BrowseMode()
		{
			using (MapFixture f = new MapFixture())
			{
				MapObject obj = f.Draw(10,10,110,60);
				// With editing off, clicks and double clicks still report the element, but keys,
				// drags and drawing change nothing.
				f.Map.EditStatus = false;
				object selected = null,right = null,twice = null;
				f.Map.OnObjectSelected += o => selected = o;
				f.Map.OnRightMouseDown += (o,x,y) => right = o;
				f.Map.OnMouseDoubleClick += o => twice = o;
				// A right press selects the element and raises OnRightMouseDown.
				f.Mouse("MouseDown",50,30,MouseButtons.Right);
				f.Invoke("OnDoubleClick",typeof(EventArgs),EventArgs.Empty);
				Assert.Equal(new object[] { obj,obj,obj },new object[] { selected,right,twice });
				Assert.False(f.Key(Keys.Left));
				// The draw tool set by Draw is still active, yet this drag draws no element and
				// obj stays where it is.
				f.Drag(150,100,250,200);
				Assert.Equal(new float[] { 10,10,110,60 },MapFixture.Bounds(obj));
				Assert.Single(f.Map.GetObjects());
			}
		}

		[Fact]
		public void ResizeCentresTheLayer()
		{
			using (MapFixture f = new MapFixture())
			{
				f.Map.SetAttrib("L1",200,100,null,Color.White,0);
				Size view = Size.Empty;
				f.Map.OnViewChange += (w,h) => view = new Size(w,h);
				// Growing the view to 600 by 500 raises OnViewChange and centres the 200 by 100
				// layer at ((600-200)/2, (500-100)/2) = (200,200).
				f.Form.ClientSize = new Size(600,500);
				Assert.Equal(new Size(600,500),view);
				Assert.Equal(new PointF(200,200),f.Map.OrignPos);
			}
		}

		[Fact]
		public void InterfacesReachEveryElement()
		{
			using (MapFixture f = new MapFixture())
			{
				// TestElement is registered under key 2 and chosen for new drawings.
				Assert.Equal(0,f.Factory.AddElement(typeof(TestElement).Assembly.Location,"2",typeof(TestElement).FullName));
				f.Factory.SetElementType("2");
				TestElement a = (TestElement)f.Draw(10,10,110,60);
				f.Map.CreateMapLayer("L2","Layer 2");
				TestElement b = (TestElement)f.Draw(10,10,110,60);
				TestMap map = new TestMap();
				// Interfaces set at this point reach a and b on both layers, as well as c, which
				// is drawn later.
				f.Map.SetInterface(map,map,map);
				TestElement c = (TestElement)f.Draw(150,10,200,60);
				Assert.Equal(new object[] { map,map,map,map,map },new object[] { a.Map,b.Map,c.Map,c.Resource,c.DBEngine });
			}
		}
	}
}
