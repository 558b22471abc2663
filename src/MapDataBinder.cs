/*
 * Limits loading a saved map to the kinds of types a map stores, and rejects any other type named
 * in the stream before it is built.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.Serialization;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 加载地图时只接受地图保存的类型：本库的类型、图元类型、枚举和图层、图元所存的绘图值，
	/// 文件中写的其他类型使加载失败，不会被构造
	/// </summary>
	internal class MapDataBinder : SerializationBinder
	{
		private static Type[] valueTypes = new Type[] { typeof(Hashtable),typeof(ArrayList),typeof(Bitmap),typeof(Color),typeof(Font),typeof(PointF) };

		public override Type BindToType(string assemblyName,string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			// Accepts enums, this library's types, MapObject and its subclasses, and the listed
			// value types; a name that does not resolve also throws.
			if (type != null && (type.IsEnum || type.Assembly == typeof(MapData).Assembly || typeof(MapObject).IsAssignableFrom(type) || Array.IndexOf(valueTypes,type) >= 0))
			{
				return type;
			}
			throw new SerializationException(typeName);
		}
	}
}
