/*
 * An image button that flips a boolean on each click and shows one of two stored image sources to
 * match it. Clicks toggle IsToggled, whose setter swaps the displayed image and raises Toggled,
 * while SetImages stores the pair and refreshes at once.
 */
using System;
using Xamarin.Forms;

namespace BoardGames.UI
{
    public class ImageSwitch : ImageButton
    {
        #region Constructor and initialization
        public ImageSwitch(string resourceName = null)
        {
            // This runs before any handler can subscribe, and both sources are still null, so
            // Source starts out null.
            IsToggled = false;

            Clicked += delegate(object sender, EventArgs args) 
            { 
                IsToggled = !IsToggled; 
            };

            if (!String.IsNullOrWhiteSpace(resourceName)) 
            {
                SetImages(resourceName);
            }
        }

        public event EventHandler Toggled;

        #endregion

        #region members and properties
        private bool _isToggled;
        public bool IsToggled
        {
            get { return _isToggled; }
            set
            {
                _isToggled = value;
                updateImageSource();
                // This is raised on every assignment, even one that keeps the same value.
                Toggled?.Invoke(this, new EventArgs());
            }
        }

        private ImageSource toggledSource;
        private ImageSource untoggledSource;

        #endregion
        #region public methods
        public void SetImages (ImageSource toggled, ImageSource untoggled)
        {
            toggledSource = toggled;
            untoggledSource = untoggled;
            updateImageSource();
        }

        public void SetImages(string name)
        {
            // For the name "dice", the toggled image comes from "dice-toggled" and the untoggled
            // one from "dice".
            SetImages(
                Images.GetResource(name + "-toggled"),
                Images.GetResource(name)
                );
        }
        #endregion

        #region private methods
        private void updateImageSource()
        {
            Source = _isToggled ? toggledSource : untoggledSource;
        }
        #endregion
    }
}
