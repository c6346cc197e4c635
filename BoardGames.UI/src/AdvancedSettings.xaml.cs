/*
 * A settings page that copies a shared AppSettings object into its controls when built, and writes
 * the control values back into that same object when the page disappears, then raises
 * AdvancedSettingsChanged. The game picker is filled from the rules factory's game names. Each
 * change of game rebuilds the player-count picker from that game's allowed range. Clicking the
 * advanced button reveals the hidden options.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BoardGames.UI
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class AdvancedSettings : ContentPage
  {

    private AppSettings settings;
    /// <summary>
    /// Picker positions index into this list, so game picker items are added in the same order.
    /// </summary>
    private List<String> names;
    
    public event EventHandler AdvancedSettingsChanged;

    public AdvancedSettings( AppSettings settings )
    {
      InitializeComponent();

      names = RulesFactory.GetGameNames().ToList();

      this.settings = settings;

      // One Entry per AI name; OnDisappearing writes the names back by child position, so child
      // order must match array order.
      for ( int i = 0; i < settings.AIPlayerNames.Length; i++ )
      {
        var entry = new Entry()
        {
          HorizontalOptions = LayoutOptions.FillAndExpand,
          WidthRequest = 200,
          Text = settings.AIPlayerNames[i]
        };

        AIPlayersList.Children.Add( entry );
      }

      if ( settings.PlayerName.Length > 0 )
        PlayerNameEntry.Text = settings.PlayerName;

      AutoPlaySw.IsToggled = settings.AutoPlay;
      AllowAnyCardPlaySw.IsToggled = settings.AllowAnyCardPlay;
      DebugSw.IsToggled = settings.DebugEnabled;
      ConnectionAddress.Text = settings.ConnectionAddress;

      updateGameNameItems();

      GameNameEntry.SelectedIndexChanged += ( sender, args ) =>
      {
        updatePlayersCountRange();
      };

      GameNameEntry.SelectedIndex = names.FindIndex( name => name.Equals( settings.GameName ) );
      PlayersCountEntry.SelectedItem = settings.PlayersCount.ToString();

      AdvancedButton.Clicked += AdvancedButton_Clicked;
    }

    private void AdvancedButton_Clicked( object sender, EventArgs e )
    {
      AdvancedButton.IsVisible = false;
      AdvancedOptions.IsVisible = true;
    }

    protected override void OnDisappearing()
    {
      base.OnDisappearing();

      settings.PlayerName = ( PlayerNameEntry.Text ?? String.Empty ).Trim();
      settings.AutoPlay = AutoPlaySw.IsToggled;
      settings.AllowAnyCardPlay = AllowAnyCardPlaySw.IsToggled;
      settings.DebugEnabled = DebugSw.IsToggled;
      settings.ConnectionAddress = ConnectionAddress.Text;

      for ( int i = 0; i < AIPlayersList.Children.Count; i++ )
      {
        Entry entry = AIPlayersList.Children[i] as Entry;
        settings.AIPlayerNames[i] = entry.Text;
      }

      settings.GameName = names[GameNameEntry.SelectedIndex];
      // TryParse sets PlayersCount to 0 when the selected text does not parse.
      int.TryParse( (String) PlayersCountEntry.SelectedItem, out settings.PlayersCount );

      AdvancedSettingsChanged?.Invoke( this, null );
    }

    private void updateGameNameItems()
    {
      GameNameEntry.Items.Clear();

      foreach ( var item in names )
        GameNameEntry.Items.Add( StringResources.ResourceManager.GetString( "GameName." + item ) );
    }

    private void updatePlayersCountRange()
    {
      var name = names[GameNameEntry.SelectedIndex];
      var countText = (String) PlayersCountEntry.SelectedItem;

      var ( min, max ) = RulesFactory.GetRules( name ).PlayersCountRange;
      PlayersCountEntry.Items.Clear();

      for ( int i = min; i <= max; i++ )
        PlayersCountEntry.Items.Add( i.ToString() );

      // Keeps the previous count when the new range has it. For example, "4" chosen with a new
      // range of 2..3 finds no match, so the selection falls back to "2".
      PlayersCountEntry.SelectedItem = countText;

      if ( PlayersCountEntry.SelectedIndex == -1 )
        PlayersCountEntry.SelectedIndex = 0;
    }
  }
}
