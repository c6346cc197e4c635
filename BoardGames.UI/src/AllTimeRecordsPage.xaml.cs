/*
 * Fills RecordsGrid with one row per record in the order given, numbering ranks from 1 and giving
 * rows of the given game a coloured background.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AllTimeRecordsPage : ContentPage
    {
        /// <summary>
        /// Picked by row position rather than by how many rows matched, so only rows 1 and 2 can be
        /// gold or silver and any later highlighted row gets aquamarine.
        /// </summary>
        private static Color[] recordBkColors = new Color[] { Color.Gold, Color.Silver };

        public AllTimeRecordsPage(IEnumerable<GameRecord> records, int gameID)
        {
            InitializeComponent();

            int rowIndex = 0;
            foreach (var record in records)
            {
                if (gameID == record.GameID)
                {
                    // highlighting
                    var color = rowIndex < recordBkColors.Length ? recordBkColors[rowIndex] : Color.Aquamarine;
                    var gridBKColor = new BoxView {BackgroundColor = color };
                    // Added before that row's labels so they are drawn on top of it, and spanned
                    // over all five data columns; data rows start at grid row 1, leaving row 0
                    // unfilled here.
                    RecordsGrid.Children.Add(gridBKColor, 0, rowIndex + 1);
                    Grid.SetColumnSpan(gridBKColor, 5);
                }

                // data
                RecordsGrid.Children.Add(new Label { Text = (rowIndex + 1).ToString() }, 0, rowIndex + 1);
                RecordsGrid.Children.Add(new Label { Text = record.UserName }, 1, rowIndex + 1);
                RecordsGrid.Children.Add(new Label { Text = record.Value.ToString() }, 2, rowIndex + 1);
                RecordsGrid.Children.Add(new Label { Text = record.Date.ToString("dd MMM yyyy") }, 3, rowIndex + 1);
                RecordsGrid.Children.Add(new Label { Text = record.Opponents }, 4, rowIndex + 1);

                ++rowIndex;
            }
        }
    }
}
