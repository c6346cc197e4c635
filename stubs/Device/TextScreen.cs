// Stand-in for a phone's screen and touch input: prints the shown page as text, one line per
// visible element (a horizontal row on one line), numbering what a person can act on, and
// carries out commands on those numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace TextDevice
{
	class TextScreen
	{
		const string Help = "commands: tap N, type N TEXT, pick N ITEM, toggle N, back, ok, cancel, choose ITEM, show, quit";
		static readonly Assembly forms = typeof(Element).Assembly;
		static readonly Dictionary<Color, string> colorNames = typeof(Color).GetFields(BindingFlags.Public | BindingFlags.Static)
			.Where(f => f.FieldType == typeof(Color)).GroupBy(f => (Color)f.GetValue(null)).ToDictionary(g => g.Key, g => g.First().Name);

		readonly Phone phone;
		readonly List<Element> numbered = new List<Element>();
		List<Element> shownNumbers = new List<Element>();

		public TextScreen(Phone phone)
		{
			this.phone = phone;
		}

		public string Render(Page top, Page leaf)
		{
			numbered.Clear();
			var text = new StringBuilder();
			text.Append($"\n=== {(string.IsNullOrEmpty(leaf.Title) ? leaf.GetType().Name : leaf.Title)} ===\n");
			var lines = new List<string>();
			if (top is NavigationPage && NavigationPage.GetTitleView(leaf) is View titleView)
				lines.AddRange(render(titleView));
			lines.AddRange(render(leaf));
			lines.Add("---");
			foreach (var alert in phone.Alerts)
				lines.Add($"ALERT {alert.Title}: {alert.Message?.Replace("\n", " / ")}  ({(alert.Accept != null ? $"ok = {alert.Accept}, " : "")}cancel = {alert.Cancel})");
			foreach (var sheet in phone.Sheets)
				lines.Add($"SHEET {sheet.Title}: {string.Join(", ", sheet.Buttons)}  (choose ITEM{(sheet.Cancel != null ? $", or {sheet.Cancel}" : "")})");
			foreach (var line in lines)
				text.Append(line).Append('\n');
			shownNumbers = numbered.ToList();
			return text.ToString();
		}

		List<string> render(Element element)
		{
			var lines = new List<string>();
			if (element is VisualElement visual && !visual.IsVisible)
				return lines;
			var children = ((IElementController)element).LogicalChildren.Where(child => !(child is Page)).ToList();
			var own = element.GetType().Assembly != forms && !(element is Page);
			var self = describe(element, own);
			if (self != null)
				lines.Add(self);
			var childLines = children.Select(render).ToList();
			if (element is StackLayout stack && stack.Orientation == StackOrientation.Horizontal && childLines.All(l => l.Count <= 1))
				childLines = new List<List<string>> { new List<string> { string.Join("  ", childLines.SelectMany(l => l)) } };
			else if (element is Grid && childLines.All(l => l.Count <= 1))
				childLines = children.Select((child, i) => (row: Grid.GetRow(child), lines: childLines[i])).GroupBy(c => c.row)
					.Select(g => new List<string> { string.Join("  ", g.SelectMany(c => c.lines)) }).ToList();
			var indent = self != null && own ? "  " : "";
			lines.AddRange(childLines.SelectMany(l => l).Where(l => l.Length > 0).Select(l => indent + l));
			return lines;
		}

		/// <summary>One element's own text; null for plain containers.</summary>
		string describe(Element element, bool own)
		{
			switch (element)
			{
				case Label label when !string.IsNullOrEmpty(label.Text ?? label.FormattedText?.ToString()):
					return (label.Text ?? label.FormattedText.ToString()).Replace("\n", " / ") + colors(label.BackgroundColor, label.TextColor);
				case Label _:
					return null;
				case Button button:
					return number(element, button.Text + colors(button.BackgroundColor, Color.Default));
				case ImageButton imageButton when !own:
					return number(element, (fieldName(element) ?? "ImageButton") + colors(imageButton.BackgroundColor, Color.Default));
				case Entry entry:
					return number(element, string.IsNullOrEmpty(entry.Text) ? $"Entry ({entry.Placeholder})" : "Entry: " + entry.Text);
				case Picker picker:
					return number(element, $"Picker: {picker.SelectedItem} ({string.Join(", ", picker.Items)})");
				case Switch sw:
					return number(element, "Switch: " + (sw.IsToggled ? "on" : "off"));
				case Image image:
					return $"(Image {fieldName(element)}{source(image.Source)})";
				case BoxView box:
					return $"(BoxView{colors(box.Color, Color.Default)})";
			}
			var tappable = element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
			if (!own && !tappable)
				return null;
			var name = fieldName(element);
			var text = (name != null && name != element.GetType().Name ? name + " " : "") + element.GetType().Name + properties(element) + source((element as ImageButton)?.Source) +
				(element is VisualElement visual ? colors(visual.BackgroundColor, Color.Default) : "");
			return element is ImageButton || tappable ? number(element, text) : text;
		}

		string number(Element element, string text)
		{
			numbered.Add(element);
			return $"[{numbered.Count} {text}{(element is VisualElement ve && !ve.IsEnabled ? " (disabled)" : "")}]";
		}

		static string colors(Color background, Color foreground)
		{
			string name(Color c) => colorNames.TryGetValue(c, out var n) ? n : c.ToHex();
			var text = "";
			if (background != Color.Default && background != Color.Transparent)
				text += " bg " + name(background);
			if (foreground != Color.Default)
				text += " color " + name(foreground);
			return text.Length > 0 ? " (" + text.Trim() + ")" : "";
		}

		/// <summary>The project's own simple public properties, such as a card view's card.</summary>
		static string properties(Element element)
		{
			var text = new StringBuilder();
			for (var type = element.GetType(); type.Assembly != forms; type = type.BaseType)
				foreach (var property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (property.GetIndexParameters().Length == 0 && property.CanRead &&
						(property.PropertyType.IsPrimitive || property.PropertyType.IsEnum || property.PropertyType == typeof(string)))
						text.Append($" {property.Name}={property.GetValue(element)}");
			return text.ToString();
		}

		/// <summary>" name" of the embedded image a source shows ("X.images.name.png"), else "".</summary>
		static string source(ImageSource source)
		{
			var resource = closureString((source as StreamImageSource)?.Stream);
			return resource == null ? "" : " " + resource.Substring(resource.IndexOf(".images.") + 8).Replace(".png", "");
		}

		/// <summary>ImageSource.FromResource keeps the resource name in closures: the string among their fields.</summary>
		static string closureString(object value)
		{
			if (value is string text)
				return text.Contains(".images.") ? text : null;
			var target = (value as Delegate)?.Target;
			if (target == null || !target.GetType().Name.Contains("DisplayClass"))
				return null;
			return target.GetType().GetFields().Select(field => closureString(field.GetValue(target))).FirstOrDefault(found => found != null);
		}

		/// <summary>The name of the field that holds the element in one of its owners of the project's own.</summary>
		static string fieldName(Element element)
		{
			for (var owner = element.Parent; owner != null; owner = owner.Parent)
				for (var type = owner.GetType(); type != null && type.Assembly != forms; type = type.BaseType)
					foreach (var field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
						if (typeof(Element).IsAssignableFrom(field.FieldType) && field.GetValue(owner) == element)
							return field.Name.Replace("k__BackingField", "").Trim('<', '>');
			return null;
		}

		/// <summary>The item of that exact text, else the first that starts with it, case aside; null if none.</summary>
		static string findItem(IList<string> items, string text)
		{
			return items.Contains(text) ? text : items.FirstOrDefault(item => item.StartsWith(text, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>Carries out a command; returns a message for the user, or null.</summary>
		public string Execute(string command)
		{
			var parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				return null;
			var app = phone.App;
			switch (parts[0])
			{
				case "quit":
					phone.Quit();
					return null;
				case "show":
					phone.Refresh(true);
					return null;
				case "back":
					// With a modal page shown, back pops it straight away and never asks that
					// page's OnBackButtonPressed, unlike Xamarin.Forms on Android, where the
					// hardware back button first lets the top modal page handle it. The pop is
					// also not awaited, so the next command can run before it finishes.
					if (app.MainPage.Navigation.ModalStack.Count > 0)
						app.MainPage.Navigation.PopModalAsync();
					else if (!app.MainPage.SendBackButtonPressed())
						return "nothing to go back to";
					return null;
				case "ok":
				case "cancel":
					if (phone.Alerts.Count == 0)
						return "no alert";
					var alert = phone.Alerts[0];
					phone.Alerts.RemoveAt(0);
					alert.SetResult(parts[0] == "ok" && alert.Accept != null);
					return null;
				case "choose":
					if (phone.Sheets.Count == 0)
						return "no action sheet";
					var sheet = phone.Sheets[0];
					var text = string.Join(" ", parts.Skip(1));
					var choice = findItem(sheet.Buttons.Append(sheet.Cancel).Where(button => button != null).ToList(), text);
					if (choice == null)
						return $"no item '{text}'";
					phone.Sheets.RemoveAt(0);
					sheet.SetResult(choice);
					return null;
			}
			if (parts.Length < 2 || !int.TryParse(parts[1], out var n) || n < 1 || n > shownNumbers.Count)
				return Help;
			var element = shownNumbers[n - 1];
			var argument = parts.Length > 2 ? parts[2] : "";
			switch (parts[0])
			{
				case "tap" when element is Button button:
					button.SendClicked();
					return null;
				case "tap" or "toggle" when element is ImageButton imageButton:
					imageButton.SendClicked();
					return null;
				// Tap or toggle flips IsToggled even when the switch is disabled, while a disabled
				// switch on a device ignores touch.
				case "tap" or "toggle" when element is Switch sw:
					sw.IsToggled = !sw.IsToggled;
					return null;
				case "tap" when element is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
					foreach (var tap in view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList())
						tap.SendTapped(view);
					return null;
				// Type sets the whole text in one assignment and then raises Completed in the same
				// step. On a device each keystroke changes Text, and Completed comes only when the
				// user presses the return key.
				case "type" when element is Entry entry:
					entry.Text = argument;
					entry.SendCompleted();
					return null;
				case "pick" when element is Picker picker:
					var item = findItem(picker.Items, argument);
					if (item == null)
						return $"no item '{argument}'";
					picker.SelectedIndex = picker.Items.IndexOf(item);
					return null;
			}
			return $"{parts[0]} does not apply to [{n}]; " + Help;
		}
	}
}
