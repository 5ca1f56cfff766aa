// Stands in for Android's inflation of the app's layout and menu XML into views, fragments and menu items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Views;

namespace StandIn
{
	/// <summary>A layout element's attributes, by name without namespace ("id", "text", "layout_width" …).</summary>
	internal sealed class Attributes : Java.Lang.Object, IAttributeSet
	{
		internal readonly XElement Element;

		internal Attributes(XElement element)
		{
			Element = element;
		}

		/// <summary>The attributes given, or none for a view made in code.</summary>
		internal static Attributes Of(IAttributeSet attrs)
		{
			return attrs as Attributes ?? new Attributes(null);
		}

		internal string this[string name]
		{
			get
			{
				if (Element == null)
					return null;
				XAttribute attribute = Element.Attributes().FirstOrDefault(a => a.Name.LocalName == name);
				return attribute == null ? null : attribute.Value;
			}
		}

		/// <summary>"@+id/name" or "@id/name" as the app's Resource.Id value; "@android:id/name" as the framework's.</summary>
		internal int Id(string name)
		{
			string value = this[name];
			if (value == null)
				return 0;
			string idName = value.Substring(value.IndexOf('/') + 1);
			int id;
			if (value.StartsWith("@android:"))
				return Res.FrameworkIds.TryGetValue(idName, out id) ? id : 0;
			return Res.Id("id", idName);
		}

		internal string Text(string name)
		{
			return Res.Text(this[name]);
		}

		/// <summary>A size in pixels ("12dp", "12sp", "12px"; match_parent -1, wrap_content -2).</summary>
		internal int Size(string name, int defaultValue)
		{
			string value = this[name];
			if (value == null)
				return defaultValue;
			if (value == "match_parent" || value == "fill_parent")
				return -1;
			if (value == "wrap_content")
				return -2;
			string number = new string(value.TakeWhile(c => char.IsDigit(c) || c == '.' || c == '-').ToArray());
			float size = float.Parse(number, CultureInfo.InvariantCulture);
			return (int)Math.Round(value.EndsWith("px") ? size : size * Android.Content.Res.Resources.Device.DisplayMetrics.Density);
		}
	}

	internal static class Inflater
	{
		static readonly string[] Packages = { "Android.Widget", "Android.Views", "Android.Webkit" };

		/// <summary>The view class of a layout element: Android's widgets by short name, others by their Java name.</summary>
		static Type ViewType(string name)
		{
			IEnumerable<Type> types = typeof(View).Assembly.GetTypes().Concat(Res.App.GetTypes()).Where(t => typeof(View).IsAssignableFrom(t) && t.IsPublic);
			Type type = name.Contains('.') ? types.FirstOrDefault(t => (t.Namespace ?? "").ToLowerInvariant() + "." + t.Name == name || t.FullName.ToLowerInvariant() == name.ToLowerInvariant())
				: types.FirstOrDefault(t => t.Name == name && Packages.Contains(t.Namespace));
			if (type == null)
				throw new InvalidOperationException("Binary XML: error inflating class " + name);
			return type;
		}

		internal static View Inflate(Context context, XElement element, ViewGroup root)
		{
			if (element.Name.LocalName == "merge")
			{
				foreach (XElement child in element.Elements())
					root.AddView(Create(context, child, root));
				return root;
			}
			return Create(context, element, root);
		}

		static View Create(Context context, XElement element, ViewGroup parent)
		{
			var attributes = new Attributes(element);
			View view;
			switch (element.Name.LocalName)
			{
				case "include":
					view = Inflate(context, Res.Xml("layout", Res.Id("layout", attributes["layout"].Substring(8))), parent);
					break;
				case "fragment":
					string name = attributes["class"] ?? attributes["name"];
					Type type = Res.App.GetTypes().First(t => new Java.Lang.Class(t).Name == name || t.FullName == name);
					var fragment = (Fragment)Activator.CreateInstance(type);
					((Activity)context).FragmentManager.Add(fragment, attributes.Id("id"), attributes["tag"], null);
					view = fragment.View ?? new View(context);
					break;
				default:
					view = (View)Activator.CreateInstance(ViewType(element.Name.LocalName), context, attributes);
					var group = view as ViewGroup;
					if (group != null)
						foreach (XElement child in element.Elements())
							group.AddView(Create(context, child, group));
					break;
			}
			int width = attributes.Size("layout_width", ViewGroup.LayoutParams.WrapContent), height = attributes.Size("layout_height", ViewGroup.LayoutParams.WrapContent);
			ViewGroup.LayoutParams layout = parent != null ? parent.GenerateLayoutParams(width, height) : new ViewGroup.MarginLayoutParams(width, height);
			var margins = layout as ViewGroup.MarginLayoutParams;
			if (margins != null)
			{
				int margin = attributes.Size("layout_margin", 0);
				margins.SetMargins(attributes.Size("layout_marginLeft", margin), attributes.Size("layout_marginTop", margin), attributes.Size("layout_marginRight", margin), attributes.Size("layout_marginBottom", margin));
			}
			view.LayoutParameters = layout;
			return view;
		}

		/// <summary>Adds the items of a menu XML (groups included) to the menu; an item's action view class is made for it.</summary>
		internal static void InflateMenu(Context context, XElement element, Menu menu)
		{
			foreach (XElement child in element.Elements())
			{
				if (child.Name.LocalName == "group")
				{
					InflateMenu(context, child, menu);
					continue;
				}
				var a = new Attributes(child);
				var item = (MenuItem)menu.Add(0, a.Id("id"), int.Parse(a["orderInCategory"] ?? "0"), a.Text("title"));
				item.Visible = a["visible"] != "false";
				item.Checkable = a["checkable"] == "true" || ((string)child.Parent.Attributes().FirstOrDefault(x => x.Name.LocalName == "checkableBehavior") ?? "none") != "none";
				item.Checked = a["checked"] == "true";
				if (a["actionViewClass"] != null)
					item.ActionView = (View)Activator.CreateInstance(ViewType(a["actionViewClass"]), context);
			}
		}
	}
}
