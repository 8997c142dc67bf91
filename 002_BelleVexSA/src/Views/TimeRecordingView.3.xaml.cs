using BelleVex.SA.Common.Models;
using BelleVex.SA.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRecordingView : ContentPage
    {
    }
}
