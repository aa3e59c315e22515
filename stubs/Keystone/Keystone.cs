// A stand-in for the Keystone settings kit: the mods' pages of settings, kept by their names, shown
// as text, and set by key from text as a player does on the page.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace Keystone
{
	/// <summary>The kit: the mods' pages, kept by their names, and its log.</summary>
	public static class Kit
	{
		private static readonly Dictionary<string, Mod> pages = new Dictionary<string, Mod>();

		/// <summary>Makes a mod's page; one of the same name is replaced.</summary>
		public static Mod Register(string name, string version, string description) { return pages[name] = new Mod(name, version); }

		/// <summary>The page of that name, or null.</summary>
		public static Mod Find(string name) { Mod page; return pages.TryGetValue(name, out page) ? page : null; }

		/// <summary>Writes a mod's line to the log.</summary>
		public static void Log(string mod, string text) { Console.WriteLine("[" + mod + "] " + text); }
	}

	/// <summary>The kit's styles, for a mod's own panel.</summary>
	public static class Host
	{
		/// <summary>Small text.</summary>
		public static readonly GUIStyle Small = new GUIStyle();
	}

	/// <summary>A mod's page: its settings in the order they were added, and its own panel at the bottom.</summary>
	public sealed class Mod
	{
		private readonly string name, version;
		private readonly List<Setting> settings = new List<Setting>();
		private bool advanced;

		/// <summary>The mod's own action, drawn at the bottom of its page; null for none.</summary>
		public Action Panel;

		/// <summary>An empty page.</summary>
		internal Mod(string name, string version) { this.name = name; this.version = version; }

		/// <summary>Adds a setting that is on or off.</summary>
		public Toggle Toggle(string key, string label, bool value, string tip) { return Add(new Toggle { On = value }, key, label); }

		/// <summary>Adds a setting that slides from min to max, shown to so many digits with its unit.</summary>
		public Slider Slider(string key, string label, float value, float min, float max, string unit, int digits, string tip) { return Add(new Slider { Value = value, Min = min, Max = max, Unit = unit, Digits = digits }, key, label); }

		/// <summary>Keeps a setting by its key, marked as advanced where it is among them.</summary>
		private T Add<T>(T setting, string key, string label) where T : Setting
		{
			setting.Key = key;
			setting.Label = label;
			setting.Fine = advanced;
			settings.Add(setting);
			return setting;
		}

		/// <summary>The settings that follow are advanced ones.</summary>
		public void Advanced() { advanced = true; }

		/// <summary>The settings that follow are simple ones.</summary>
		public void Simple() { advanced = false; }

		/// <summary>Records a value at which the slider's setting costs less.</summary>
		public void Faster(Slider slider, string value) { slider.Faster = value; }

		/// <summary>Shows the page as text: its title and version, each setting's label and value, the advanced ones marked, then the panel.</summary>
		public void Show()
		{
			Console.WriteLine(name + " " + version);
			foreach (Setting s in settings) Console.WriteLine("  " + s.Label + ": " + s.Text + (s.Fine ? " (advanced)" : ""));
			if (Panel != null) Panel();
		}

		/// <summary>Sets the setting of a key from text, as a player does on the page; false where the page has none of that key.</summary>
		public bool Set(string key, string text)
		{
			Setting s = settings.Find(x => x.Key == key);
			if (s == null) return false;
			s.Set(text);
			return true;
		}
	}

	/// <summary>A setting on a page.</summary>
	public abstract class Setting
	{
		/// <summary>What it is kept by, and what the page calls it.</summary>
		internal string Key, Label;

		/// <summary>Whether it is an advanced one.</summary>
		internal bool Fine;

		/// <summary>Its value as the page shows it.</summary>
		internal abstract string Text { get; }

		/// <summary>Sets its value from text.</summary>
		internal abstract void Set(string text);
	}

	/// <summary>A setting that is on or off.</summary>
	public sealed class Toggle : Setting
	{
		/// <summary>Its value.</summary>
		internal bool On;

		/// <summary>On or off.</summary>
		internal override string Text { get { return On ? "on" : "off"; } }

		/// <summary>From true or false.</summary>
		internal override void Set(string text) { On = bool.Parse(text); }

		/// <summary>Whether it is on.</summary>
		public static explicit operator bool(Toggle t) { return t.On; }
	}

	/// <summary>A setting that slides between its least and its most.</summary>
	public sealed class Slider : Setting
	{
		/// <summary>Its value, its least and its most.</summary>
		internal float Value, Min, Max;

		/// <summary>Its unit, and the value that costs less, where the mod gave one.</summary>
		internal string Unit, Faster;

		/// <summary>How many digits the page shows.</summary>
		internal int Digits;

		/// <summary>To its digits, with its unit.</summary>
		internal override string Text { get { return Value.ToString("F" + Digits, CultureInfo.InvariantCulture) + Unit; } }

		/// <summary>From a number, kept between the least and the most, as the slider goes no further.</summary>
		internal override void Set(string text) { Value = Math.Min(Math.Max(float.Parse(text, CultureInfo.InvariantCulture), Min), Max); }

		/// <summary>Its value.</summary>
		public static explicit operator float(Slider s) { return s.Value; }
	}
}
