namespace Dalvelia.Monitor.Frame
{
	/// <summary>
	/// 地图的宿主程序实现，通过 MapContainer.SetInterface 传入
	/// </summary>
	public interface IMap
	{
		/// <summary>
		/// 新图元（例如贴入的图元）使用的编号
		/// </summary>
		int CurrentObjId
		{
			get;
		}
	}
}
