namespace Dalvelia.Monitor.Common
{
	/// <summary>
	/// 资源接口，由宿主程序实现并通过 MapContainer.SetInterface 传给每个图元
	/// </summary>
	public interface IResource
	{
	}
}
