/*
 * Describes a registered element type: assembly path, id, type name and the loaded Type.
 */
using System;

namespace Dalvelia.Monitor.Map
{
	/// <summary>
	/// 图元类型的描述
	/// </summary>
	public class drawElement_Stru
	{
		public string DllName;
		public string elementId;
		public int elementType;
		public string elementNameSpace;
		public Type objType;

		public drawElement_Stru()
		{
		}
	}
}
