/*
 * Checks the app as PhoneFixture starts it. The main page is a CustomNavigationView whose current
 * page is LoginView, and the screen text shows its entry and button. Each page type in the views
 * namespace is then built by reflection and must end up with a binding context.
 */
using System;
using System.Linq;
using BelleVex.SA.Views;
using Xamarin.Forms;
using Xunit;

namespace BelleVex.Tests
{
    public class AppTests : IClassFixture<PhoneFixture>
    {
        private readonly PhoneFixture phone;

        public AppTests(PhoneFixture phone)
        {
            this.phone = phone;
        }

        [Fact]
        public void StartShowsLoginInTheNavigationPage()
        {
            var navigation = Assert.IsType<CustomNavigationView>(Application.Current.MainPage);
            Assert.IsType<LoginView>(navigation.CurrentPage);
            Assert.Contains("== LoginView ==", this.phone.Screen);
            Assert.Contains("[entry User]", this.phone.Screen);
            Assert.Contains("[button Log in]", this.phone.Screen);
        }

        [Fact]
        public void EveryPageCanBeBuiltWithItsViewModel()
        {
            // Only types with a parameterless constructor are kept, because
            // Activator.CreateInstance(type) needs one; the two named pages are left out by name.
            var pages = typeof(LoginView).Assembly.GetTypes().Where(t => typeof(Page).IsAssignableFrom(t) && t.Namespace == "BelleVex.SA.Views" && t.GetConstructor(Type.EmptyTypes) != null && t != typeof(CustomNavigationView) && t != typeof(CalendarView_Backup));

            foreach (var type in pages)
            {
                var page = (Page)Activator.CreateInstance(type);
                // As NavigationService does for the pages built in code.
                if (page.BindingContext == null)
                {
                    BelleVex.SA.ViewModels.Base.ViewModelLocator.SetAutoWireViewModel(page, true);
                }
                Assert.True(page.BindingContext != null, type.Name + " has no view model");
            }
        }
    }
}
