/*
 * Holds the map's layers in htLayers and can build htIDLayer, an index from each object's ObjectId
 * to the layer that holds it. Only htLayers is serialized, so after loading htIDLayer stays empty
 * until MakeIDLayer runs.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Dalvelia.Monitor.Common;
using Dalvelia.Monitor.Frame;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 地图数据对象
	/// </summary>
	/// 
	[Serializable()]
	public class MapData : ISerializable
	{
		#region public
		public Hashtable htLayers = new Hashtable();
		public Hashtable htIDLayer = new Hashtable();
		#endregion

		#region 构造函数

		public MapData()
		{

		}

		public MapData(SerializationInfo info, StreamingContext context)
		{
			htLayers = (Hashtable)info.GetValue("htLayers", typeof(Hashtable) );
		}
		#endregion

		#region ISerializable 成员

		public void GetObjectData(SerializationInfo info,StreamingContext context)
		{
			info.AddValue("htLayers",htLayers);
		}


		public void MakeIDLayer()
		{
			IDictionaryEnumerator enumerator = htLayers.GetEnumerator();
			enumerator.Reset();
			while (enumerator.MoveNext())
			{
				MapLayer mapLayer = (MapLayer)enumerator.Value;
				ArrayList arrObj = mapLayer.GetMapObject();
				foreach (MapObject obj in arrObj)
				{
					// Hashtable.Add throws on a duplicate key, so two objects sharing an ObjectId,
					// or a second call without clearing htIDLayer, raises ArgumentException.
					htIDLayer.Add(obj.ObjectId,mapLayer);
				}
			}
		}
		#endregion
	}
}
