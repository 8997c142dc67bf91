/*
 * Navigation page that loads its XAML markup in both constructors, with or without a root page.
 */
using Xamarin.Forms;

namespace BelleVex.SA.Views {
    public partial class CustomNavigationView : NavigationPage {
        public CustomNavigationView() {
            this.InitializeComponent();
        }
        
        /// <summary>
        /// The root page becomes the first page on the stack.
        /// </summary>
        public CustomNavigationView(Page root) : 
                base(root) {
            this.InitializeComponent();
        }
    }
}
