/*
 * Deep-copies an object by writing it with DataContractSerializer into a memory stream and reading
 * it back.
 */
using System;
using System.IO;
using System.Runtime.Serialization;

namespace NordeMex.Utilities
{
    public class ObjectUtils
    {
        public static T Clone<T>(T source)
        {
            // Only the static type T is checked for [Serializable], and the check happens before
            // null is handled.
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", "source");
            }

            // Don't serialize a null object, simply return the default for that object
            if (Object.ReferenceEquals(source, null))
            {
                return default(T);
            }

            // The serializer is built on the runtime type, with an unlimited graph size and
            // preserveObjectReferences on, so shared references and cycles come back as in the
            // source.
            DataContractSerializer serializer = new DataContractSerializer(source.GetType(), null, int.MaxValue, false, true, null);
            Stream stream = new MemoryStream();
            using (stream)
            {
                serializer.WriteObject(stream, source);
                stream.Seek(0, SeekOrigin.Begin);
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
