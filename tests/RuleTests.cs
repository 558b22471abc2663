/*
 * Checks MapObjectFactory and MapLayer directly, without a window: how element types are
 * registered and numbered, and how deleting handles refusal and children.
 */
using System.Collections;
using Dalvelia.Monitor.Frame;
using Xunit;

namespace Dalvelia.Monitor.Map.Tests
{
	/// <summary>
	/// The factory's and the layer's rules that the container's features rest on.
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void FactoryRegistersTypesAndCountsIds()
		{
			MapObjectFactory factory = new MapObjectFactory();
			string dll = typeof(MapObject).Assembly.Location;
			Assert.Equal(0,factory.AddElement(dll,"1","Dalvelia.Monitor.Frame.MapObject"));
			// A repeated key, a missing file and a missing type name each return -1.
			Assert.Equal(-1,factory.AddElement(dll,"1","Dalvelia.Monitor.Frame.MapObject"));
			Assert.Equal(-1,factory.AddElement("missing.dll","2","Dalvelia.Monitor.Frame.MapObject"));
			Assert.Equal(-1,factory.AddElement(dll,"3","Dalvelia.Monitor.Frame.Missing"));
			MapObject preset = new TestElement();
			factory.SetCreateObject(preset);
			// A preset object is returned by the next call only, and after it the registered type
			// is built. Both get ids in order, 1 and then 2.
			Assert.Same(preset,factory.CreateMapObject());
			MapObject next = (MapObject)factory.CreateMapObject();
			Assert.IsType<MapObject>(next);
			Assert.Equal(new int[] { 1,2 },new int[] { preset.ObjectId,next.ObjectId });
		}

		[Fact]
		public void LayerDeletesChildrenOnlyWhenAsked()
		{
			MapLayer layer = new MapLayer("L","Layer");
			ArrayList deleted = new ArrayList();
			layer.OnObjectDelete += obj => deleted.Add(obj);
			MapObject[] objs = new MapObject[4];
			for (int i = 0; i < objs.Length; i++)
			{
				objs[i] = new MapObject();
				objs[i].ObjectId = i + 1;
				layer.AddMapObj(objs[i]);
			}
			TestElement refusing = new TestElement();
			refusing.Refuse = true;
			layer.AddMapObj(refusing);
			// BeforeDelete returns false, so neither delete call removes the element or raises
			// OnObjectDelete.
			layer.DeleteDrawObj(refusing);
			layer.DeleteCurrentObj(refusing);
			Assert.Empty(deleted);
			// 0 -> 1 -> 2: deleting 1 alone keeps 2 on the layer, without a parent
			objs[0].AddSubObject(objs[1]);
			objs[1].AddSubObject(objs[2]);
			// DeleteCurrentObj removes one element and cuts its links to its parent and its
			// children.
			layer.DeleteCurrentObj(objs[1]);
			Assert.Equal(new object[] { objs[0],objs[2],objs[3],refusing },layer.GetMapObject().ToArray());
			Assert.Null(objs[2].ParentObj);
			Assert.False(objs[0].HasChild);
			// 0 -> 2 -> 3: deleting 0 with its children takes the grandchild too
			objs[0].AddSubObject(objs[2]);
			objs[2].AddSubObject(objs[3]);
			// DeleteDrawObj follows children down every level and raises OnObjectDelete for each,
			// so all four elements end up in deleted.
			layer.DeleteDrawObj(objs[0]);
			Assert.Equal(new object[] { refusing },layer.GetMapObject().ToArray());
			foreach (MapObject obj in objs)
			{
				Assert.Contains(obj,deleted.ToArray());
			}
		}
	}
}
