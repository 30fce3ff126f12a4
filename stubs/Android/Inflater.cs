// Part of the phone stand-in: builds views from the app's layout XML as Android's
// LayoutInflater does (element name = view class; id, text, hint, visibility, enabled, checked,
// onClick, entries, orientation, imeOptions; <include> and TabItem).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Google.Android.Material.Tabs;

namespace Phone
{
    public static class Inflater
    {
        static readonly XNamespace A = AppResources.AndroidNs;
        static Dictionary<string, Type> viewTypes;

        static Type ViewType(string element)
        {
            viewTypes ??= typeof(View).Assembly.GetTypes().Where(t => typeof(View).IsAssignableFrom(t) && !t.IsAbstract)
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            // Only the simple class name is matched. A fully qualified custom view, or a name that
            // two classes share, resolves to the first type with that name, whereas Android loads
            // the exact class that is named.
            var name = element.Substring(element.LastIndexOf('.') + 1);
            return viewTypes.TryGetValue(name, out var t) ? t : throw new InvalidOperationException($"InflateException: unknown view class <{element}>");
        }

        public static View Build(Context context, XElement e)
        {
            if (e.Name.LocalName == "include")
            {
                // Only the included root's id and visibility are overridden here; Android also
                // applies layout_ attributes written on the include element.
                var included = Build(context, AppResources.Layout(AppResources.Reference((string)e.Attribute("layout"))));
                if (e.Attribute(A + "id") != null) included.Id = AppResources.Reference((string)e.Attribute(A + "id"));
                if (e.Attribute(A + "visibility") != null) included.Visibility = Visibility((string)e.Attribute(A + "visibility"));
                return included;
            }
            var view = (View)Activator.CreateInstance(ViewType(e.Name.LocalName), context);
            Apply(view, e);
            foreach (var child in e.Elements())
            {
                if (child.Name.LocalName == "TabItem" && view is TabLayout tabs)
                    tabs.AddTab(tabs.NewTab().SetText(AppResources.Text((string)child.Attribute(A + "text"))));
                else if (view is ViewGroup group)
                    group.AddView(Build(context, child));
                else
                    throw new InvalidOperationException($"InflateException: <{e.Name.LocalName}> cannot hold <{child.Name.LocalName}>");
            }
            return view;
        }

        static ViewStates Visibility(string value) => value switch { "gone" => ViewStates.Gone, "invisible" => ViewStates.Invisible, _ => ViewStates.Visible };

        static void Apply(View view, XElement e)
        {
            foreach (var attr in e.Attributes().Where(a => a.Name.Namespace == A))
            {
                string v = attr.Value;
                switch (attr.Name.LocalName)
                {
                    case "id": view.Id = AppResources.Reference(v); break;
                    case "visibility": view.Visibility = Visibility(v); break;
                    case "enabled": view.Enabled = v == "true"; break;
                    case "onClick": view.OnClickMethod = v; break;
                    case "text": if (view is TextView t) t.Text = AppResources.Text(v); break;
                    case "hint": if (view is TextView h) h.Hint = AppResources.Text(v); break;
                    case "checked": if (view is CompoundButton c) c.Checked = v == "true"; break;
                    case "orientation": if (view is LinearLayout l) l.Orientation = v == "vertical" ? Orientation.Vertical : Orientation.Horizontal; break;
                    case "imeOptions":
                        if (view is TextView ime && Enum.TryParse<ImeAction>(v.Replace("action", ""), true, out var action)) ime.ImeOptions = action;
                        break;
                    case "entries":
                        var items = AppResources.StringArray(v);
                        if (view is Spinner s) s.Adapter = new ArrayAdapter<string>(view.Context, AppResources.IdOf("Layout", "support_simple_spinner_dropdown_item"), items);
                        else if (view is ListView lv) lv.Adapter = new ArrayAdapter<string>(view.Context, AppResources.IdOf("Layout", "listtext"), items);
                        break;
                }
            }
        }
    }
}
