using System;
using System.Runtime.Serialization;

/// <summary>
/// Lets the bytes of a cloud save make only a CloudSave and the arrays it holds; any other type
/// in them stops the read.
/// </summary>
public class CloudSaveBinder : SerializationBinder
{
    private static readonly Type[] allowedTypes = { typeof(CloudSave), typeof(int[]), typeof(float[]) };

    public override Type BindToType(string assemblyName, string typeName)
    {
        foreach (Type type in allowedTypes)
        {
            if (type.FullName == typeName)
            {
                return type;
            }
        }
        throw new SerializationException("A cloud save can't hold " + typeName);
    }
}
