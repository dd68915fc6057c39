/*
 * Holds a list of agreement records and converts it to and from the stored text form, which is a
 * series of comma-separated JSON objects without brackets.
 */
using System;
using System.Collections.Generic;

namespace Legal
{
    [System.Serializable]
    public class HelperOpenBeta
    {
        public List<LegalDataOpenBeta> collection;

        /// <summary>
        /// Encode and Decode forward to each record in order, and both need collection to be set.
        /// </summary>
        public void Encode()
        {
            foreach (var data in collection)
            {
                data.Encode();
            }
        }
        public void Decode()
        {
            foreach (var data in collection)
            {
                data.Decode();
            }
        }

        /// <summary>
        /// For example, two records give "{...}, {...}", and an empty list gives an empty string.
        /// </summary>
        public string SaveToString()
        {
            string result = string.Empty;
            for(int i = 0; i < collection.Count; i++)
            {
                if (i > 0)
                {
                    result += ", ";
                }
                result += UnityEngine.JsonUtility.ToJson(collection[i]);
            }
            return result;
        }

        public string LoadFromString(string json)
        {
            // Wraps the stored text so JsonUtility sees an object with a collection array, and the
            // result replaces this instance's list; empty text yields an empty list.
            json = "{ \"collection\" : [" + json + "] }";
            UnityEngine.JsonUtility.FromJsonOverwrite(json, this);
            // Returns the wrapped JSON, not the text that was passed in.
            return (json);
        }

        public override string ToString()
        {
            string s = string.Empty;
            foreach(var data in collection)
            {
                s += data.ToString();
            }

            return s;
        }
    }
}
