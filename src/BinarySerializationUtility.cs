/*
 * Turns save objects into bytes and back with BinaryFormatter, runs the SaveEncryption XOR cipher,
 * and converts text to and from UTF-8. The encrypt and decrypt wrappers replace the caller's array
 * through a ref parameter.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using SaveEncryption;

/// <summary>
/// Byte-level helpers of the save plugin: binary serialization, XOR encryption and text encoding.
/// </summary>
public class BinarySerializationUtility
{
    public static byte[] SerializeProperties<T>(T dataToSave) where T : class, new()
    {
        using (MemoryStream stream = new MemoryStream())
        {
            new BinaryFormatter().Serialize(stream, dataToSave);
            return stream.ToArray();
        }
    }

    public static T DeserializeProperties<T>(byte[] data) where T : class, new()
    {
        using (MemoryStream stream = new MemoryStream(data))
        {
            // The result is cast to T, so bytes that hold another type throw InvalidCastException.
            return (T)new BinaryFormatter().Deserialize(stream);
        }
    }

    public static void EncryptData(ref byte[] data)
    {
        // The caller's variable is reassigned to whatever Encrypt returns.
        data = XOREncryption.Encrypt(data);
    }

    public static void DecryptData(ref byte[] data)
    {
        data = XOREncryption.Decrypt(data);
    }

    public static byte[] GetBytes(string text)
    {
        return Encoding.UTF8.GetBytes(text);
    }

    public static string GetString(byte[] bytes)
    {
        return Encoding.UTF8.GetString(bytes);
    }
}
