/*
 * Builds a page with one tappable row for each game record in the given dictionary. Known record
 * keys come first, in a fixed order with fixed labels. Any other keys follow with their own
 * titles, and shownRecords keeps a key from appearing twice. Tapping a row requests that record's
 * all-time list through ATRRequest, then pushes an AllTimeRecordsPage titled with the row's title.
 */
using BoardGames.UI;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
	 [XamlCompilation(XamlCompilationOptions.Compile)] 
	 // Learn more about making custom code visible in the Xamarin.Forms previewer
	 // by visiting https://aka.ms/xamarinforms-previewer
	 
	public partial class RecordsPage : ContentPage
	{
        private int gameID;
        public RecordsPage (Dictionary<string, GameRecord> records, BoardGamesClient client, int gameID)
		{
            this.records = records;
            this.gameID = gameID;
            this.client = client;

            // All rows share this one recognizer, and it must exist before addRecord attaches it.
            recordClick = new TapGestureRecognizer();
            recordClick.Tapped += Record_Clicked;

            // Creates RecordsList, which addRecord fills, so it runs before any addRecord call.
            InitializeComponent();

            // Add records in a specific order
            addRecord("game.bestdifference", "Game score vs human - 3 rounds");
            addRecord("game.bestdifference.ten", "Game score vs human - 10 rounds");
            addRecord("round.bestdifference", "Round score vs human");
            addRecord("game.bestdifference.dry", "Game score to nil vs human - 3 rounds");
            addRecord("game.bestdifference.ai", "Game score vs AI - 3 rounds");
            addRecord("game.bestdifference.ten.ai", "Game score vs AI - 10 rounds");
            addRecord("round.bestdifference.ai", "Round score vs AI");
            addRecord("game.bestdifference.dry.ai", "Game score to nil vs AI - 3 rounds");

            // Add remaining records.
            foreach (string recordName in records.Keys)
            {
                // Skips keys already placed by the fixed-order calls above.
                if (shownRecords.Contains(recordName))
                    continue;
                addRecord(recordName, null);
            }
		}

        private void addRecord(string recordName, string desc)
        {
            // A key missing from the dictionary adds no row, so the fixed list may name records
            // the caller does not have.
            if (!records.ContainsKey(recordName))
                return;

            GameRecord record = records[recordName];
            OneRecordView rv = new OneRecordView(record, desc);
            // Records set in the game identified by gameID are highlighted in gold.
            if (record.GameID == gameID)
                rv.BackgroundColor = Color.Gold;
            rv.GestureRecognizers.Add(recordClick);

            RecordsList.Children.Add(rv);
            shownRecords.Add(recordName);
        }

        private void Record_Clicked(object sender, System.EventArgs e)
        {
            OneRecordView senderRecordView = sender as OneRecordView;
            // Kept in a field because showATRPage receives only the record list and reads the
            // title from here.
            currentATRTitle = senderRecordView.RecordTitle;
            new ATRRequest(client).Get(senderRecordView.Record.RecordName, showATRPage);
        }

        private void showATRPage(IEnumerable<GameRecord> atrList)
        {
            var atrPage = new AllTimeRecordsPage(atrList, gameID);
            atrPage.TitleLbl.Text = currentATRTitle.ToUpper();
            this.Navigation.PushAsync(atrPage);
        }

        private HashSet<string> shownRecords = new HashSet<string>();
        private Dictionary<string, GameRecord> records = new Dictionary<string, GameRecord>();

        private TapGestureRecognizer recordClick;
        private BoardGamesClient client;
        private string currentATRTitle;
    }
}
