/*
 * Flashes an image over an existing element inside an AbsoluteLayout. The constructor builds a
 * hidden CardView in None mode. CreateTasks queues five steps: place the image at the element's
 * coordinates and fade it to 0.3, centre it over the element and fade it in, fade it out, fade it
 * back in, then remove it from the layout.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BoardGames.UI
{
	public class FlashingAnimation : IAnimation
	{
		AbsoluteLayout parent;
		VisualElement existingElement;
		CardView image;

		public FlashingAnimation(AbsoluteLayout parent, VisualElement existingElement, String flashImageResource)
		{
			this.parent = parent;
			this.existingElement = existingElement;
			this.image = new CardView(flashImageResource, CardsList.SelectionMode.None, true) { IsVisible = false };
		}

		public override void CreateTasks()
		{
			AddTask(() =>
			{
				Point p = parent.GetChildCoords(existingElement);
				parent.Children.Add(this.image, p);
				this.image.IsVisible = true;
				return this.image.FadeTo(0.3, 100);
			});
			AddTask(() =>
			{
				// Offsets the image so its centre matches the element's centre; a 40-wide image
				// over a 100-wide element moves 30 to the right.
				this.image.TranslationX = (existingElement.Width - this.image.Width) / 2;
				this.image.TranslationY = (existingElement.Height - this.image.Height) / 2;
				return this.image.FadeTo(1, 250);
			});
			AddTask(() =>
			{
				return this.image.FadeTo(0, 250);
			});
			AddTask(() =>
			{
				return this.image.FadeTo(1, 250);
			});
			AddTask(() =>
			{
				parent.Children.Remove(this.image);
				return Task.CompletedTask;
			});
		}
	}
}
