/*
 * Queues one animation step that clears a stack layout and puts in a single card view built from
 * the given image resource, completing at once because nothing moves.
 */
using System.Threading.Tasks;

using Xamarin.Forms;

namespace BoardGames.UI
{
    public class ImageUpdateAnimation : IAnimation
    {
        private StackLayout container;
        private string imgResource;
        public ImageUpdateAnimation(StackLayout imageContainer, string imgResource)
        {
            container = imageContainer;
            this.imgResource = imgResource;
        }

        public override void CreateTasks()
        {
            AddTask(() =>
            {
                container.Children.Clear();
                var cv = new CardView(imgResource, CardsList.SelectionMode.None, true);
                container.Children.Add(cv); 
                return Task.CompletedTask;
            });
        }
    }
}
