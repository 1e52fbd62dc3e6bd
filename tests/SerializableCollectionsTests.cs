using UnityEngine;
using Xunit;

// SerializableDictionary and SerializableList keep their items where Unity's serializer goes: Instantiate and JSON.
public class SerializableCollectionsTests : GameTest
{
    class Holder : MonoBehaviour
    {
        public SerializableDictionary<string, float> ranges = new SerializableDictionary<string, float>();
        public SerializableList<string> scenes = new SerializableList<string>();
    }

    [Fact]
    public void PairsSurviveInstantiateAndJson()
    {
        var holder = new GameObject("Holder").AddComponent<Holder>();
        holder.ranges.Add("Idle", 2f);
        holder.ranges["Chase"] = 5f;
        Assert.False(holder.ranges.TryAdd("Idle", 9f));

        var copy = Object.Instantiate(holder);
        Assert.True(copy.ranges.TryGetValue("Chase", out float chase));
        Assert.Equal(5f, chase);
        Assert.Equal(2, copy.ranges.Count);
        copy.ranges.Remove("Idle");
        Assert.Equal(2, holder.ranges.Count);

        var read = JsonUtility.FromJson<SerializableDictionary<string, float>>(JsonUtility.ToJson(holder.ranges));
        Assert.Equal(2f, read["Idle"]);
        Assert.Equal(0, JsonUtility.FromJson<SerializableList<string>>("{\"list\":[]}").Count);
    }
}
