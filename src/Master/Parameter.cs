/*
 * Master row of named settings, keyed by string id. Each value is stored as a string and converted
 * on demand by GetValue<T>.
 */
using System;
using System.ComponentModel;
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class Parameter : MasterBase<Parameter, Parameter.Element, string> {

        [System.Serializable]
        public class Element : IMasterElement<string>
        {
            public string id;
            public string value;
            public string type;

            public string GetKey()
            {
                return id;
            }

            public T GetValue<T>()
            {
                try
                {
                    // Converts through the TypeDescriptor converter for T using the invariant
                    // culture, so "1.5" reads as 1.5 whatever the device locale, and the type
                    // field plays no part. A value the converter rejects is logged and yields
                    // default(T), such as 0 for int.
                    TypeConverter converter = TypeDescriptor.GetConverter(typeof(T));
                    if (converter == null)
                    {
                        return default(T);
                    }
                    return (T)converter.ConvertFromInvariantString(this.value);
                }
                catch (Exception e)
                {
                    Debug.LogError("cannot convert " + e);
                }
                return default(T);
            }
        }
    }
}
