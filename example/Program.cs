/*
 * Builds a window with a MapContainer and a Tools menu that switches between drawing, selecting
 * and panning. It creates one 1200 by 900 white layer, registers MapObject in the shared factory
 * under key "1", hands itself to the map as IMap, and starts with the draw tool.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map.Example
{
	/// <summary>
	/// 示例程序：窗体上的一个 MapContainer、一个图层、一种图元和三个工具
	/// </summary>
	public class Program : IMap
	{
		private MapObjectFactory factory = new MapObjectFactory();

		//贴入的图元使用工厂的下一个编号，不会与画出的图元重复
		public int CurrentObjId
		{
			// Each read returns the factory's current id and advances it, so pasted and drawn
			// elements take ids from one counter. With CurID 5, the read returns 5 and leaves 6.
			get
			{
				int id = factory.CurID;
				factory.CurID = id + 1;
				return id;
			}
		}

		[STAThread]
		public static void Main()
		{
			new Program().Run();
		}

		private void Run()
		{
			Form form = new Form();
			form.Text = "Dalvelia.Monitor.Map";
			form.ClientSize = new Size(640,480);
			MapContainer map = new MapContainer();
			map.Dock = DockStyle.Fill;
			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem tools = new ToolStripMenuItem("Tools");
			tools.DropDownItems.Add("Draw",null,(sender,e) => map.SetMapTool(new MapCreaterTool(factory)));
			tools.DropDownItems.Add("Select",null,(sender,e) => map.SetMapTool(new MapSelectOneTool()));
			tools.DropDownItems.Add("Pan",null,(sender,e) => map.SetMapTool(new MapMoveTool()));
			menu.Items.Add(tools);
			form.Controls.Add(map);
			form.Controls.Add(menu);
			form.MainMenuStrip = menu;
			map.CreateMapLayer("1","Layer 1");
			map.SetAttrib("1",1200,900,null,Color.White,0);
			factory.AddElement(typeof(MapObject).Assembly.Location,"1","Dalvelia.Monitor.Frame.MapObject");
			map.SetInterface(this,null,null);
			map.SetMapTool(new MapCreaterTool(factory));
			Application.Run(form);
		}
	}
}
