/*
 * Lets Unity save a dictionary by copying its pairs into two parallel serialized lists before
 * serialization and rebuilding the dictionary from them afterwards, so index i of keys always
 * pairs with index i of values.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace Assets.LorreNix.Solvira_GP_Integration.Scripts
{
    [Serializable]
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField]
        private List<TKey> keys = new List<TKey>();

        [SerializeField]
        private List<TValue> values = new List<TValue>();

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        /// <summary>
        /// Clears first so no entries survive from before; lists of unequal length throw, and a
        /// repeated key makes Add throw.
        /// </summary>
        public void OnAfterDeserialize()
        {
            this.Clear();
            if (keys.Count != values.Count)
                throw new System.Exception(string.Format("there are {0} keys and {1} values after deserialization. Make sure that both key and value types are serializable.", keys.Count, values.Count));
            for (int i = 0; i < keys.Count; i++)
            {
                this.Add(keys[i], values[i]);
            }
        }
    }
}
