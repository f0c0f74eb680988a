/*
 * Converts objects to SimpleJson trees and back by reflection over their public instance fields.
 * SerializeToObject picks a JSON form by runtime type, recursing through lists and dictionaries
 * and handing other objects to SerializeToJson, which calls it back for each field.
 * Deserialize<T>(string) parses text and Deserialize builds the object. DeserializeToObject then
 * converts each JSON value to the field's declared type, recursing the same way. Both directions
 * share one static cache of field lists per type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using SimpleJson;

namespace Util
{
    public class JsonSerializer
    {
        /// <summary>
        /// Shared instance; instances hold no state of their own, since the field cache is static.
        /// </summary>
        public static JsonSerializer s_JsonSerializer = new JsonSerializer();
        /// <summary>
        /// Filled on the first use of each type, by either direction, and never cleared.
        /// </summary>
        private static Dictionary<System.Type, FieldInfo[]> s_CacheFieldInfoMap = new Dictionary<Type, FieldInfo[]>();
        /// <summary>
        /// inData must be non-null, since GetType is called on it; SerializeToJson drops null
        /// fields before recursing.
        /// </summary>
        public object SerializeToObject(object inData)
        {
            Type type = inData.GetType();
            if(type.Equals(typeof(string)))
            {
                return inData.ToString();
            }
            else if(type.BaseType == typeof(Enum))
            {
                // Enums are written as their integer value.
                return (int)inData;
            }
            else if(type.IsPrimitive)
            {
                // int, float and long are round-tripped through their text, returning 0 if parsing
                // fails.
                if(type.Equals(typeof(int)))
                {
                    int result = 0;
                    if (Int32.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (type.Equals(typeof(float)))
                {
                    float result = 0;
                    if (float.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (type.Equals(typeof(long)))
                {
                    long result = 0;
                    if (Int64.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (type.Equals(typeof(bool)))
                {
                    // bool becomes 1 or 0. Other primitives become their text, so a char 'x'
                    // becomes "x".
                    if((bool)inData)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                    return inData.ToString();
            }
           
            else if(typeof(IList).IsAssignableFrom(type))
            {
                // Lists and arrays become JSON arrays; IList is tested before IDictionary.
                IList listData = (IList)inData;
                JsonArray arrayData = new JsonArray();
                foreach(var data in listData)
                {
                    arrayData.Add(SerializeToObject(data));
                }
                return arrayData;
            }
            else if(typeof(IDictionary).IsAssignableFrom(type))
            {
                // Keys become their ToString text, so a key 3 becomes "3".
                IDictionary dictData = (IDictionary)inData;
                JsonObject jsonData = new JsonObject();
                foreach(DictionaryEntry entry in dictData)
                {
                    jsonData[entry.Key.ToString()] = SerializeToObject(entry.Value);
                }
                return jsonData;
            }
            // Any other type, structs included, becomes a JSON object of its fields.
            return SerializeToJson(inData);
        }

        /// <summary>
        /// Returns null for null input. Fields marked [NonSerialized] and fields whose value is
        /// null are left out entirely, so they are absent rather than null in the output.
        /// </summary>
        public JsonObject SerializeToJson(object inData)
        {
            JsonObject result = new JsonObject();
            if (inData == null)
            {
                return null;
            }
            Type type = inData.GetType();
            FieldInfo[] fields;
            if(!s_CacheFieldInfoMap.TryGetValue(type,out fields))
            {
                fields = type.GetFields(BindingFlags.Public | BindingFlags.Instance);
                s_CacheFieldInfoMap[type] = fields;
            }

            foreach(var info in fields)
            {
                if(info.IsNotSerialized)
                {
                    continue;
                }
                if(info.GetValue(inData) == null)
                {
                    continue;
                }
                result[info.Name] = SerializeToObject(info.GetValue(inData));
            }
            return result;
        }

        /// <summary>
        /// Converts one JSON value to inDataType, checking string, enum, primitive, list,
        /// dictionary and object in that order. Null in gives null out, and anything unmatched
        /// falls back to the value's text.
        /// </summary>
        public object DeserializeToObject(Type inDataType, object inData)
        {
            if(inData == null)
            {
                return null;
            }
            if(inDataType.Equals(typeof(string)))
            {
                return inData.ToString();
            }
            else if (inDataType.BaseType == typeof(Enum))
            {
                // Integer JSON values are parsed by their text, so 2 gives the enum value 2.
                if(inData.GetType() == typeof(int) || inData.GetType() == typeof(long))
                {
                    return Enum.Parse(inDataType, inData.ToString());
                }
                else if(inData.GetType() == typeof(JsonObject))
                {
                    // A JsonObject for an enum type is passed to Deserialize like any object.
                    return Deserialize(inDataType, (JsonObject)inData);
                }
            }
            else if (inDataType.IsPrimitive)
            {
                if (inDataType.Equals(typeof(int)))
                {
                    int result = 0;
                    if (Int32.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (inDataType.Equals(typeof(float)))
                {
                    float result = 0;
                    if (float.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (inDataType.Equals(typeof(long)))
                {
                    long result = 0;
                    if (Int64.TryParse(inData.ToString(), out result))
                    {
                        return result;
                    }
                    else
                        return result;
                }
                else if (inDataType.Equals(typeof(bool)))
                {
                    // Accepts the 1 written by SerializeToObject and the text of a bool true;
                    // anything else is false.
                    if (inData.ToString() == "1"
                        || inData.ToString() == "TRUE"
                        || inData.ToString() == "True"
                        || inData.ToString() == "true")
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                    return inData.ToString();
            }
            else if(inData.GetType().Equals(typeof(JsonArray)) && typeof(IList).IsAssignableFrom(inDataType))
            {
                // The type needs a public parameterless constructor and a first generic argument
                // naming the element type, as List<T> has.
                var constructorInfo = inDataType.GetConstructor(new Type[0]);
                var listData = (IList)constructorInfo.Invoke(new object[0]);
                Type elementType = listData.GetType().GetGenericArguments()[0];
                JsonArray array = (JsonArray)inData;
                foreach (var element in array)
                {
                    listData.Add(DeserializeToObject(elementType, element));
                }
                return listData;
            }
            else if(inData.GetType().Equals(typeof(JsonObject)) && typeof(IDictionary).IsAssignableFrom(inDataType))
            {
                // Needs a parameterless constructor. Keys are added as the JSON property name
                // strings, and the second generic argument gives the value type.
                var constructorInfo = inDataType.GetConstructor(new Type[0]);
                var dictData = (IDictionary)constructorInfo.Invoke(new object[0]);
                Type valueType = dictData.GetType().GetGenericArguments()[1];
                JsonObject jsonObj = (JsonObject)inData;
                foreach (var element in jsonObj)
                {
                    dictData.Add(element.Key, DeserializeToObject(valueType, element.Value));
                }
                return dictData;
            }
            else if(inData.GetType().Equals(typeof(JsonObject)))
            {
                return Deserialize(inDataType, (JsonObject)inData);
            }
            return inData.ToString();
        }

        /// <summary>
        /// Returns default(T), which is null for classes, when the text parses to null or anything
        /// throws. A top-level array fails the JsonObject cast and is logged the same way.
        /// </summary>
        public T Deserialize<T>(string inJsonString)
        {
            try
            {
                var jsonObj = (JsonObject)SimpleJson.SimpleJson.DeserializeObject(inJsonString);
                if (jsonObj != null)
                {
                    return Deserialize<T>(jsonObj);
                }
                return default(T);
            }
            catch(Exception e)
            {
                UnityEngine.Debug.LogError("Deserialize failed\n" + e);
            }
            return default(T);
        }
        public T Deserialize<T>(JsonObject inJsonData)
        {
            return (T)Deserialize(typeof(T), inJsonData);
        }
        /// <summary>
        /// Creates the object with its public parameterless constructor, or otherwise with
        /// Activator.CreateInstance, which also handles structs. It then sets each public field
        /// found in the JSON; fields absent from the JSON keep their constructed values.
        /// </summary>
        public object Deserialize(Type inObjectType, JsonObject inJsonData)
        {
            var constructor = inObjectType.GetConstructor(new Type[0]);
            object newObject;
            if (constructor != null)
            {
                newObject = constructor.Invoke(new object[0]);
            }
            else
            {
                newObject = Activator.CreateInstance(inObjectType);
            }
            FieldInfo[] fields;
            if (!s_CacheFieldInfoMap.TryGetValue(inObjectType, out fields))
            {
                fields = inObjectType.GetFields(BindingFlags.Instance | BindingFlags.Public);
                s_CacheFieldInfoMap[inObjectType] = fields;
            }

            foreach (var info in fields)
            {
                // Fields marked [NonSerialized] are skipped here too, matching SerializeToJson.
                if (info.IsNotSerialized)
                {
                    continue;
                }
                object dataObj;
                if (!inJsonData.TryGetValue(info.Name, out dataObj))
                {
                    continue;
                }
                // For a struct, newObject is a boxed copy, so SetValue writes into the box that is
                // returned.
                info.SetValue(newObject, DeserializeToObject(info.FieldType, dataObj));
            }
            return newObject;
        }
    }
}
