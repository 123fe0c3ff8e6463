/*
 * Declares the event parameter master. Each row holds a string key, a condition id, a string value
 * with a declared type name, and an open and close window. GetValue converts the stored string to
 * the caller's chosen type on every call, and the declared type field is not consulted.
 */
using System;
using Jalsato.Service.Noraneco;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class EventParameter : MasterBase<EventParameter.Element>
    {
        [Serializable]
        public class Element : IMasterElement<Int32>
        {
            /// <summary>
            /// id is the row key; the string key field is separate.
            /// </summary>
            public Int32 id;
            /** key */
            public String key;
            /** master_conditions の id (無料の id は 1 ) */
            public Int32 conditionMasterId;
            /** value */
            public String value;
            /** 型(int/float/boolean/datetime) */
            public String type;
            /** 公開日時 */
            public String openAt;
            /** 公開日時 */
            public String closeAt;

            //! 任意の型で取り出す
            public T GetValue<T>()
            {
                // Converts with the TypeDescriptor converter for T using the invariant culture, so
                // "1.5" gives 1.5 for GetValue<Single>() on any device locale. A failed
                // conversion, such as "abc" for Int32, is logged and returns default(T), which is
                // 0 for Int32.
                try
                {
                    var conv = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));
                    if (conv == null)
                    {
                        return default(T);
                    }
                    return (T)conv.ConvertFromInvariantString(value);
                }
                catch (Exception ex)
                {
                    Debug.LogError("cannot convert " + ex);
                    return default(T);
                }
            }

            public Int32 GetKey()
            {
                return id;
            }
        }
    }
}
