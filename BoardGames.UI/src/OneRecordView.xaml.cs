/*
 * Shows one game record as a row: a title label and a formatted line of value, player, opponents
 * and date. The title is the first non-blank of the given description, the record's Description
 * and its RecordName.
 */
using System;
using BoardGames.UI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
	 [XamlCompilation(XamlCompilationOptions.Compile)] 
	 // Learn more about making custom code visible in the Xamarin.Forms previewer
	 // by visiting https://aka.ms/xamarinforms-previewer
	 
	public partial class OneRecordView : ContentView
	{
		public GameRecord Record { get; private set; }
		public string RecordTitle { get; private set; }

		public OneRecordView(GameRecord record, string desc)
		{
			Record = record;
			// Creates the XAML-named elements RecordName and RecordText, so it must run before
			// they are set below.
			InitializeComponent ();
			RecordTitle = desc;
			if (string.IsNullOrWhiteSpace(RecordTitle))
				RecordTitle = record.Description;
			if (string.IsNullOrWhiteSpace(RecordTitle))
				RecordTitle = record.RecordName;
			RecordName.Text = RecordTitle + ":";
			FormattedString fs = new FormattedString();
			fs.Spans.Add(new Span { Text = record.Value.ToString(), FontAttributes = FontAttributes.Bold });
			fs.Spans.Add(new Span { Text = " - " });
			fs.Spans.Add(new Span { Text = record.UserName });
			fs.Spans.Add(new Span { Text = " vs ", FontAttributes = FontAttributes.Italic });
			fs.Spans.Add(new Span { Text = record.Opponents });
			fs.Spans.Add(new Span { Text = ", " });
			fs.Spans.Add(new Span { Text = record.Date.ToString("dd MMM yyyy") });
			RecordText.FormattedText = fs;
		}
	}
}
