using System;

namespace Assets.Scripts.Tools.Serializers
{
    /// <summary>
    /// Turns a value into a string and back, for DataManager's gzip files.
    /// </summary>
    public interface IMyDataSerializer
    {
        string Serialize(object data);

        object Deserialize(string data, Type type);

        T Deserialize<T>(string data);
    }
}
