/*
 * Map Pin subclass that adds only a constructor calling the base.
 */
using Xamarin.Forms.Maps;

namespace BelleVex.SA.Controls
{
    public class CustomPin : Pin
    {
        public CustomPin()
            : base()
        {
        }
    }
}
