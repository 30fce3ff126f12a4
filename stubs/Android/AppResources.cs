// Part of the phone stand-in: the app's resources as Android's resource table would give them.
// Ids come from the app's Resource class (found by reflection); strings, layouts and the
// manifest come from the Resources/ and Properties/ folders copied beside the app's assembly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace Phone
{
    public static class AppResources
    {
        public static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Assembly app;
        static Dictionary<string, Dictionary<int, string>> names;
        static Dictionary<string, Dictionary<string, int>> ids;
        static Dictionary<string, string> strings;
        static XElement manifest;

        /// <summary>The app's assembly: the one that holds a Resource class with a Layout table.</summary>
        public static Assembly App
        {
            get
            {
                if (app == null)
                    App = AppDomain.CurrentDomain.GetAssemblies().First(a => FindResource(a) != null);
                return app;
            }
            set
            {
                app = value;
                var resource = FindResource(value);
                names = new Dictionary<string, Dictionary<int, string>>();
                ids = new Dictionary<string, Dictionary<string, int>>();
                foreach (var kind in resource.GetNestedTypes())
                {
                    var fields = kind.GetFields(BindingFlags.Public | BindingFlags.Static).Where(f => f.IsLiteral && f.FieldType == typeof(int));
                    names[kind.Name] = new Dictionary<int, string>();
                    ids[kind.Name] = new Dictionary<string, int>();
                    foreach (var f in fields)
                    {
                        names[kind.Name][(int)f.GetRawConstantValue()] = f.Name;
                        ids[kind.Name][f.Name] = (int)f.GetRawConstantValue();
                    }
                }
                strings = null;
                manifest = null;
            }
        }

        static Type FindResource(Assembly a)
        {
            try { return a.GetTypes().FirstOrDefault(t => t.Name == "Resource" && t.GetNestedType("Layout") != null); }
            catch (ReflectionTypeLoadException) { return null; }
        }

        public static string Folder => Path.GetDirectoryName(App.Location);

        public static string NameOf(string kind, int id)
        {
            _ = App;
            return names.TryGetValue(kind, out var map) && map.TryGetValue(id, out var n) ? n : null;
        }

        public static int IdOf(string kind, string name)
        {
            _ = App;
            if (ids.TryGetValue(kind, out var map) && map.TryGetValue(name, out var id)) return id;
            throw new InvalidOperationException($"Resource.{kind}.{name} is not defined");
        }

        /// <summary>Resolves "@kind/name" (or "@+id/name") to its id; 0 for anything else.</summary>
        public static int Reference(string value)
        {
            if (value == null || !value.StartsWith("@")) return 0;
            var parts = value.TrimStart('@', '+').Split('/');
            string kind = parts[0] switch { "id" => "Id", "string" => "String", "layout" => "Layout", "drawable" => "Drawable", "color" => "Color", "anim" => "Animation", "raw" => "Raw", "style" => "Style", _ => parts[0] };
            return IdOf(kind, parts[1]);
        }

        public static string GetString(int id)
        {
            // A missing resource throws InvalidOperationException with Android's exception name
            // only in its message; Android throws Resources.NotFoundException itself, so a catch
            // for that type does not see these.
            var name = NameOf("String", id) ?? throw new InvalidOperationException($"Resources.NotFoundException: String resource ID #0x{id:x}");
            if (strings == null)
            {
                strings = new Dictionary<string, string>();
                // Only the unqualified values folder is read, and Layout reads only the plain
                // layout folder; Android chooses among qualified folders by the device's language,
                // orientation and similar settings.
                var dir = Path.Combine(Folder, "Resources", "values");
                if (Directory.Exists(dir))
                    foreach (var file in Directory.GetFiles(dir, "*.xml"))
                        foreach (var e in XDocument.Load(file).Root.Elements("string"))
                            strings[(string)e.Attribute("name")] = Unescape(e.Value);
            }
            return strings.TryGetValue(name, out var s) ? s : throw new InvalidOperationException($"Resources.NotFoundException: String resource ID #0x{id:x} ({name})");
        }

        /// <summary>The items of a string-array resource ("@array/name").</summary>
        public static List<string> StringArray(string reference)
        {
            var name = reference.Substring(reference.IndexOf('/') + 1);
            var dir = Path.Combine(Folder, "Resources", "values");
            var array = Directory.GetFiles(dir, "*.xml").SelectMany(f => XDocument.Load(f).Root.Elements("string-array"))
                .FirstOrDefault(e => (string)e.Attribute("name") == name) ?? throw new InvalidOperationException("Resources.NotFoundException: " + reference);
            return array.Elements("item").Select(i => Text(i.Value)).ToList();
        }

        /// <summary>A layout attribute's text: a literal, or a string resource it names.</summary>
        public static string Text(string value) => value != null && value.StartsWith("@string/") ? GetString(Reference(value)) : value;

        static string Unescape(string s)
        {
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Replace("\\'", "'").Replace("\\\"", "\"").Replace("\\n", "\n");
        }

        public static XElement Layout(int id)
        {
            var name = NameOf("Layout", id) ?? throw new InvalidOperationException($"Resources.NotFoundException: layout ID #0x{id:x}");
            var path = Path.Combine(Folder, "Resources", "layout", name + ".xml");
            if (!File.Exists(path)) throw new InvalidOperationException($"Resources.NotFoundException: layout/{name}.xml");
            return XDocument.Load(path).Root;
        }

        static XElement Manifest => manifest ??= XDocument.Load(Path.Combine(Folder, "Properties", "AndroidManifest.xml")).Root;
        public static string PackageName => (string)Manifest.Attribute("package");
        public static string VersionName => (string)Manifest.Attribute(AndroidNs + "versionName");
    }
}
