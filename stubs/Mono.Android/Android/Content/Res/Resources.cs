// Stand-in for Mono.Android's Android.Content.Res.Resources (with NotFoundException), AssetManager
// and Configuration: the app's resources as its build leaves them. Ids and their names come from
// the app's Resource class (by reflection), values from Resources/values/*.xml, layouts and menus
// from Resources/layout and Resources/menu, assets from Assets/ beside the app's assembly.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml.Linq;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        readonly string folder;
        readonly Dictionary<int, string> names = new Dictionary<int, string>();
        readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        readonly Dictionary<string, string> values = new Dictionary<string, string>();

        internal Resources(Assembly app, string folder)
        {
            this.folder = folder;
            Read(app.GetTypes().First(t => t.Name == "Resource" && t.GetNestedType("Id") != null), "");
            Read(typeof(Android.Resource), "android:");
            values["string/android:Ok"] = "OK";
            foreach (string file in Directory.GetFiles(Path.Combine(folder, "Resources", "values"), "*.xml"))
                foreach (XElement e in XDocument.Load(file).Root.Elements())
                    values[e.Name.LocalName + "/" + (string)e.Attribute("name")] = e.Value;
        }

        void Read(Type resource, string prefix)
        {
            foreach (Type kind in resource.GetNestedTypes())
                foreach (FieldInfo field in kind.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    string name = char.ToLowerInvariant(kind.Name[0]) + kind.Name.Substring(1) + "/" + prefix + field.Name;
                    names[(int)field.GetValue(null)] = name;
                    ids[name] = (int)field.GetValue(null);
                }
        }

        public string GetString(int id)
        {
            return Text(values[Name("string", id)]);
        }

        internal int GetColor(int id)
        {
            return Color(values[Name("color", id)]);
        }

        /// <summary>"type/name" of a resource id of that type; an unknown id throws as on Android.</summary>
        internal string Name(string type, int id)
        {
            if (names.TryGetValue(id, out string name) && name.StartsWith(type + "/") && (type == "id" || type == "drawable"
                || type == "layout" || type == "menu" || values.ContainsKey(name)))
                return name;
            throw new NotFoundException(char.ToUpperInvariant(type[0]) + type.Substring(1) + " resource ID #0x" + id.ToString("x"));
        }

        /// <summary>The app's name of a view id, or null for none or a platform id.</summary>
        internal string IdName(int id)
        {
            return names.TryGetValue(id, out string name) && name.StartsWith("id/") && !name.Contains(':') ? name.Substring(3) : null;
        }

        /// <summary>The id of "type/name", or 0 when the app's Resource class has none.</summary>
        internal int Identifier(string name)
        {
            return ids.TryGetValue(name, out int id) ? id : 0;
        }

        /// <summary>The id that "@+id/name" of a layout or menu names; the app's Resource class must hold it.</summary>
        internal int IdOf(string reference)
        {
            int id = Identifier(Resolve(reference));
            if (id == 0)
                throw new NotFoundException("Resource " + reference + " not found");
            return id;
        }

        /// <summary>The XML file of a layout or menu resource.</summary>
        internal XElement Xml(string type, int id)
        {
            string file = Path.Combine(folder, "Resources", type, Name(type, id).Substring(type.Length + 1) + ".xml");
            if (!File.Exists(file))
                throw new NotFoundException("File res/" + type + "/" + Path.GetFileName(file) + " from " + type + " resource ID #0x" + id.ToString("x"));
            return XDocument.Load(file).Root;
        }

        /// <summary>An attribute value: "@type/name" is looked up (missing: NotFoundException), other text is itself.</summary>
        internal string Resolve(string value)
        {
            if (value == null || !value.StartsWith("@"))
                return value;
            string name = value.Substring(value.StartsWith("@+") ? 2 : 1);
            if (name.StartsWith("id/"))
                return name;
            if (!values.TryGetValue(name, out string found))
                throw new NotFoundException("Resource " + value + " not found");
            return name.StartsWith("string/") ? Text(found) : found;
        }

        /// <summary>A string as aapt leaves it: quotes keep spaces, else runs of spaces become one; \n, \', \" unescaped.</summary>
        static string Text(string raw)
        {
            var text = new StringBuilder();
            bool quoted = false, space = false;
            for (int i = 0; i < raw.Length; i++)
            {
                char c = raw[i];
                if (c == '"')
                    quoted = !quoted;
                else if (c == '\\' && i + 1 < raw.Length)
                {
                    c = raw[++i];
                    text.Append(c == 'n' ? '\n' : c == 't' ? '\t' : c);
                    space = false;
                }
                else if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (!space)
                        text.Append(' ');
                    space = true;
                }
                else
                {
                    text.Append(c);
                    space = false;
                }
            }
            return text.ToString().Trim(' ');
        }

        int Color(string value)
        {
            value = value.Trim();
            if (value.StartsWith("@color/"))
                return Color(values[value.Substring(1)]);
            string hex = value.Substring(1);
            if (hex.Length <= 4)
                hex = string.Concat(hex.Select(c => new string(c, 2)));
            if (hex.Length == 6)
                hex = "ff" + hex;
            return int.Parse(hex, NumberStyles.HexNumber);
        }

        public class NotFoundException : Java.Lang.RuntimeException
        {
            public NotFoundException(string name) : base(name)
            {
            }
        }
    }

    public sealed class AssetManager : Java.Lang.Object
    {
        readonly string folder;

        internal AssetManager(string folder)
        {
            this.folder = folder;
        }

        internal bool Exists(string fileName)
        {
            return File.Exists(Path.Combine(folder, fileName));
        }
    }

    public class Configuration : Java.Lang.Object
    {
    }
}
