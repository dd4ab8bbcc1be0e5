using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace ZALNEVIO.Labs.SharePoint.Extensions
{
    public static class HashtableExtension
    {
        /// <summary>
        /// Add a key-value pair to the Hashtable as an XML serialized string.
        /// Only value object is serialized not the key object.
        /// </summary>
        /// <param name="hashtable"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public static void AddAsXml(this Hashtable hashtable, object key, object value)
        {
            if (hashtable != null)
            {
                if (value != null)
                {
                    using (StringWriter writer = new StringWriter(CultureInfo.InvariantCulture))
                    {
                        try
                        {
                            // Serializing the value object.
                            XmlSerializer xmlSerializer = new XmlSerializer(value.GetType());
                            xmlSerializer.Serialize(writer, value);
                            writer.Flush();

                            // Adding serialized value to hashtable.
                            hashtable.Add(key, writer.ToString());
                        }
                        catch (Exception)
                        {
                            throw;
                        }
                    }
                }
                else
                {
                    hashtable.Add(key, value);
                }
            }
        }

        /// <summary>
        /// Retrieve a serialized value from Hashtable for a given key. If value cannot be deserialized the default value of <typeparam name="T"></typeparam> 
        /// is returned. Similarly, if key is null or value cannot be found <c>null</c> is returned.
        /// </summary>
        /// <param name="hashtable"></param>
        /// <param name="key"></param>
        public static T GetFromXml<T>(this Hashtable hashtable, object key)
        {
            T retVal = default(T);

            if (hashtable != null && key != null)
            {
                if (hashtable.ContainsKey(key))
                {
                    string xmlString = (hashtable[key] as string);

                    if (!string.IsNullOrEmpty(xmlString))
                    {
                        using (StringReader reader = new StringReader(xmlString))
                        {
                            try
                            {
                                XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

                                retVal = (T)xmlSerializer.Deserialize(reader);
                            }
                            catch (Exception)
                            {
                                throw;
                            }
                        }
                    }
                }
            }

            return retVal;
        }
    }
}
