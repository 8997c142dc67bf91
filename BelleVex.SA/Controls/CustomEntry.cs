/*
 * Entry subclass that adds only an empty constructor.
 */
using Xamarin.Forms;

namespace BelleVex.SA.Controls
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
