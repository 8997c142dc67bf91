/*
 * Sets up a time-recording page with two Telerik list views, one for tickets and one for times.
 * The constructor registers three ticket item templates under resource keys and shows the default
 * one. OnAppearing hides the time tab when the view model asks for that. It also hooks the view
 * model's TicketViewModeChanged event, so each mode swaps the tickets list to the template stored
 * under the matching key. Errors are logged through the view model when the binding context is a
 * TimeRecordingViewModel.
 */
#region Using Directives

using System;
using BelleVex.SA.ViewModels;
using Telerik.XamarinForms.Common;
using Telerik.XamarinForms.DataControls.ListView;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
#endregion Using Directives

namespace BelleVex.SA.Views
{
    // Learn more about making custom code visible in the Xamarin.Forms previewer
    // by visiting https://aka.ms/xamarinforms-previewer
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TimeRecordingView : ContentPage
    {
        #region Constructor

        public TimeRecordingView()
        {
            try
            {
                InitializeComponent();
                // The templates are kept in Resources under these keys so the mode-change handler
                // in OnAppearing can look them up by name; renaming a key here needs the same
                // change there.
                Resources["DefaultTicketTemplate"] = new DataTemplate(LoadDefaultTicketTemplate);
                Resources["NotesTicketTemplate"] = new DataTemplate(LoadNotesTicketTemplate);
                Resources["ValidityTicketTemplate"] = new DataTemplate(LoadValidityTicketTemplate);
                radListViewTickets.ItemTemplate = (DataTemplate)Resources["DefaultTicketTemplate"];
                radListViewTimes.ItemTemplate = LoadTimeItemTemplate();

                On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);

                // Times are ordered by each item's Start property, earliest first.
                radListViewTimes.SortDescriptors.Add(new PropertySortDescriptor { PropertyName = "Start", SortOrder = Telerik.XamarinForms.Common.SortOrder.Ascending });
            }
            catch (Exception ex)
            {
                // Logging happens only when the binding context is already a
                // TimeRecordingViewModel; otherwise the exception is dropped and the page stays
                // partly set up.
                if (BindingContext is TimeRecordingViewModel viewModel)
                {
                    viewModel.Log(ex, "At constructor");
                }
            }
        }

        #endregion Constructor

        #region View Life Cycle

        protected override void OnAppearing()
        {
            if (BindingContext is TimeRecordingViewModel viewModel)
            {
                try
                {
                    if (!viewModel.ShowTime)
                    {
                        // The Contains check stops a later appearance from removing a tab that is
                        // already gone; nothing here adds it back.
                        if (uiTab.Items.Contains(uiTimeTab))
                        {
                            uiTab.Items.Remove(uiTimeTab);
                        }
                    }

                    viewModel.TicketViewModeChanged += (s, e) =>
                    {
                        // Starting from the default key means any mode not listed in the switch
                        // shows the default template.
                        string resourceKey = "DefaultTicketTemplate";

                        switch (e)
                        {
                            case TicketViewMode.Default:
                                resourceKey = "DefaultTicketTemplate";
                                break;

                            case TicketViewMode.Notes:
                                resourceKey = "NotesTicketTemplate";
                                break;

                            case TicketViewMode.Validity:
                                resourceKey = "ValidityTicketTemplate";
                                break;
                        }

                        // If the key is missing the current template stays; a resource that is not
                        // a DataTemplate sets the template to null.
                        if (Resources.TryGetValue(resourceKey, out object datatTemplate))
                        {
                            radListViewTickets.ItemTemplate = datatTemplate as DataTemplate;
                        }
                    };
                }
                catch (Exception ex)
                {
                    viewModel.Log(ex, "OnAppearing");
                }
            }
            base.OnAppearing();
        }

        #endregion View Life Cycle
    }
}
