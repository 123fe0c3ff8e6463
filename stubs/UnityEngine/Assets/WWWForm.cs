// Stand-in for UnityEngine.WWWForm: holds the fields added.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        class Field { public string name, value; public byte[] data; }
        readonly List<Field> fields = new List<Field>();

        public void AddField(string fieldName, string value) { AddField(fieldName, value, Encoding.UTF8); }
        public void AddField(string fieldName, string value, Encoding e) { fields.Add(new Field { name = fieldName, value = value ?? "", data = e.GetBytes(value ?? "") }); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    }
}
