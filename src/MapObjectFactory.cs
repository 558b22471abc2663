/*
 * Creates map objects with sequential ids. AddElement loads an assembly and registers a type under
 * an id. CreateMapObject instantiates the type registered under the current element type, unless
 * SetCreateObject supplied a ready object, which is used once. Each created object takes CurID,
 * which then goes up by one.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 对象工厂模式
	/// </summary>
	public class MapObjectFactory
	{
		private Hashtable elementTable;
		private int m_LastID = 1;
		public bool DrawSub
		{
			get
			{
				return drawSub;
			}
			set
			{
				drawSub = value;
			}
		}
		public int CurID
		{
			get 
			{
				return m_LastID;
			}
			set 
			{
				m_LastID = value;
			}
		}
		private object currObject = null;
		private string elementType = "1";
		private bool drawSub = false;
		public MapObjectFactory()
		{
			elementTable = new Hashtable();
			m_LastID = 1;
		}

		/// <summary>
		/// Returns 0 on success and -1 on any failure, such as a load error, a missing type or an
		/// id that is already registered.
		/// </summary>
		public int AddElement(string dllname,string id,string elenamespace)
		{
			drawElement_Stru des = new drawElement_Stru();
			des.DllName = dllname;
			des.elementId = id;
			des.elementNameSpace = elenamespace;
			des.elementType = 0;//系统元素
			try
			{
				Assembly dll = Assembly.LoadFrom(des.DllName);
				des.objType = dll.GetType(des.elementNameSpace,true);	
				elementTable.Add(des.elementId,des);
				return 0;	
			}
			catch
			{
				return -1;
			}
		}

		public void SetElementType(string type)
		{
			elementType = type;
		}
		public void SetCreateObject(Object obj)
		{
			currObject = obj;
			drawSub = true;
		}
		public object CreateMapObject()
		{
			object mapObject = currObject;
			if (mapObject == null)
			{
				// With an unregistered elementType the lookup returns null and reading objType
				// throws; the exception is shown in a message box and null is returned, which
				// MapCreaterTool treats as no object.
				try
				{
					Type objType = (((drawElement_Stru)elementTable[elementType]).objType);
					if (objType != null)	
					{
						mapObject = Activator.CreateInstance(objType);
					}
				}
				catch(Exception e)
				{
					MessageBox.Show(e.ToString());
					return null;
				}
			}
			((Dalvelia.Monitor.Frame.MapObject)mapObject).ObjectId = m_LastID;
			currObject = null;
			m_LastID++;
			return mapObject;
		}
	}
}
