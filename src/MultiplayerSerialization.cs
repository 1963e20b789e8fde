/*
 * Turns objects into Base64 strings and back, in one of two formats. One format is JsonUtility
 * JSON turned into bytes by BinarySerializationUtility. The other is BinarySerializationUtility's
 * property serialization. Each deserializer only reads strings made by its matching serializer.
 */
using UnityEngine;

public class MultiplayerSerialization
{
    public static string Serialize<T>(T dataToSave) where T : class
    {
        byte[] bytes = BinarySerializationUtility.GetBytes(JsonUtility.ToJson(dataToSave));
        return System.Convert.ToBase64String(bytes);
    }

    public static T Deserialize<T>(string serializedData) where T : class
    {
        // Convert.FromBase64String throws a FormatException if the text is not valid Base64.
        byte[] bytes = System.Convert.FromBase64String(serializedData);
        return JsonUtility.FromJson<T>(BinarySerializationUtility.GetString(bytes));
    }


    public static string SerializeBinary<T>(T dataToSave) where T : class, new()
    {
        byte[] bytes = BinarySerializationUtility.SerializeProperties<T>(dataToSave);
        return System.Convert.ToBase64String(bytes);
    }

    public static T DeserializeBinary<T>(string serializedData) where T : class, new()
    {
        byte[] bytes = System.Convert.FromBase64String(serializedData);
        return BinarySerializationUtility.DeserializeProperties<T>(bytes);
    }
}
