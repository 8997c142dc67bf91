/*
 * Fills a shared resource dictionary in code with colors, icon glyphs, per-platform font names and
 * styles.
 */
using System.Resources;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelleVex.SA.Resources
{
    public partial class AppResources : ResourceDictionary
    {
        public AppResources()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Colors and IconsFont must be stored before the styles that read them back through the
        /// indexer.
        /// </summary>
        void InitializeComponent()
        {
            this["PRIVARIABlueColor"] = Color.FromHex("#3A7ABE");
            this["PRIVARIALightBlueColor"] = Color.FromHex("#C4D8ED");
            this["PRIVARIABlackColor"] = Color.FromHex("#000000");
            this["PRIVARIALightColor"] = Color.FromHex("#717C87");
            this["PRIVARIAUltraLightColor"] = Color.FromHex("#D0D0D0");
            this["PRIVARIAGrayColor"] = Color.FromHex("#707070");
            this["PRIVARIAWhiteColor"] = Color.FromHex("#FFFFFF");
            this["PRIVARIARedColor"] = Color.FromHex("#FF0000");
            this["NavigationPrimary"] = Color.FromHex("#3A7ABE");
            this["PRIVARIAGreenColor"] = Color.FromHex("#09CD15");

            //Navigation bar
            var navigationPageStyle = new Style(typeof(NavigationPage))
            {
                Setters =
                {
                    new Setter{ Property = NavigationPage.BarBackgroundColorProperty, Value = this["NavigationPrimary"]},
                    new Setter{ Property = NavigationPage.BarTextColorProperty, Value = this["PRIVARIAWhiteColor"]}
                }
            };
            Add(navigationPageStyle);

            //Label Styles
            var userNameLabelTemplate = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = View.MarginProperty, Value = new Thickness(0,0,0,0) },
                    new Setter{ Property = Label.FontSizeProperty, Value = 20},
                    new Setter{ Property = Label.TextColorProperty, Value = this["PRIVARIAWhiteColor"] },
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center}
                }
            };
            this["UserNameLabelStyle"] = userNameLabelTemplate;

            //Frame styles
            var logoStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                   new Setter{ Property = Frame.CornerRadiusProperty, Value = new OnPlatform<float>{ iOS = 58, Android = 104}},
                   new Setter{ Property = VisualElement.WidthRequestProperty, Value = 104 },
                   new Setter{ Property = VisualElement.HeightRequestProperty, Value = 104 },
                   new Setter{ Property = VisualElement.MinimumWidthRequestProperty, Value = 104 },
                   new Setter{ Property = VisualElement.MinimumHeightRequestProperty, Value = 104 },
                   new Setter{ Property = VisualElement.BackgroundColorProperty, Value =  this["PRIVARIAWhiteColor"]},
                   new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                   new Setter{ Property = Frame.HasShadowProperty, Value = false},
                   new Setter{ Property = Layout.IsClippedToBoundsProperty, Value = true}
                }
            };
            this["AvatarBorderStyle"] = logoStyle;

            this["HeaderBackgroundsColor"] = Color.FromHex("#4A4E52");
            this["DarkBackgroundColor"] = Color.FromHex("#F5F6F7");
            this["ErrorBackgroundColor"] = Color.FromHex("#FEF8F8");
            this["LightBackgroundColor"] = Color.FromHex("#FFFFFF");
            this["AccentColor"] = Color.FromHex("#3A7ABE");
            this["TextColor"] = Color.FromHex("#4A4E52");
            this["ErrorColor"] = Color.FromHex("#DC3D4D");
            this["SubHeaderTextColor"] = Color.FromHex("#BFBFBF");
            this["CTPTextColor"] = Color.FromHex("#979797");
            this["LightTextColor"] = Color.White;
            this["GalleryHeaderUnderlineColor"] = Color.FromHex("#E0E9FC");

            this["SearchButtonIcon"] = "\uF002";
            this["BackButtonIcon"] = "\uF053";
            this["BurgerButtonIcon"] = "\uF0C9";
            this["PlusButtonIcon"] = "\uF067";
            this["SettingsButtonIcon"] = "\uF013";
            this["PreviousButtonIcon"] = "\uF053";
            this["NextButtonIcon"] = "\uF054";
            this["SaveCircleButtonIcon"] = "\uF058";
            this["AddCircleButtonIcon"] = "\uF055";
            this["TrashButtonIcon"] = "\uF1F8";
            this["PhoneButtonIcon"] = "\uF879";
            this["SMSButtonIcon"] = "\uF7CD";
            this["MailButtonIcon"] = "\uF0E0";
            this["CopyButtonIcon"] = "\uF0C5";
            this["SyncIcon"] = "\uF021";
            this["DownButtonIcon"] = "\uF078";
            this["PasswordIcon"] = "\uF30D";
            this["UserIcon"] = "\uF007";
            this["UsersIcon"] = "\uF0C0";
            this["NetworkIcon"] = "\uF6FF";
            this["ExtendTimeButtonIcon"] = "\uF271";
            this["EditButtonIcon"] = "\uF040";
            this["MoneyIcon"] = "\uF81D";
            this["LogoffIcon"] = "\uF011";
            this["AboutIcon"] = "\uF30F";
            this["WarningButtonIcon"] = "\uF071";
            this["InfoButtonIcon"] = "\uF30F";
            this["TrophyIcon"] = "\uF091";
            this["EatIcon"] = "\uF2E7";
            this["UnknownIcon"] = "\uF128";
            this["CalendarIcon"] = "\uF274";
            this["NoteIcon"] = "\uF249";
            this["BadgeCheckIcon"] = "\uF336";


            this["IconsFont"] = new OnPlatform<string>
            {
                Platforms = {
                   new On{Platform = new[] { Device.iOS }, Value = "Font Awesome 5 Pro Light"},
                   new On{Platform = new[] { Device.Android }, Value = "Fonts/FA5Light.otf#Font Awesome 5 Pro Light"},
                   new On{Platform = new[] { Device.UWP }, Value = "/Assets/Fonts/FA5Light.otf#Font Awesome 5 Pro Light"},
                },
            };
            this["RegularFont"] = new OnPlatform<string>
            {
                Platforms = {
                   new On{Platform = new[] { Device.iOS }, Value = "SFProText-Regular"},
                   new On{Platform = new[] { Device.Android }, Value = "Fonts/Roboto-Regular.ttf#Roboto"},
                   new On{Platform = new[] { Device.UWP }, Value = "/Assets/Fonts/segoeui.ttf#Segoe UI"},
                },
            };
            this["MediumFont"] = new OnPlatform<string>
            {
                Platforms = {
                   new On{Platform = new[] { Device.iOS }, Value = "SFProText-Medium"},
                   new On{Platform = new[] { Device.Android }, Value = "Fonts/Roboto-Medium.ttf#Roboto"},
                   new On{Platform = new[] { Device.UWP }, Value = "/Assets/Fonts/segoeuib.ttf#Segoe UI"},
                },
            };

            var menuButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                   new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                   new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                   new Setter{ Property = VisualElement.BackgroundColorProperty, Value = this["PRIVARIABlueColor"]},
                   new Setter{ Property = VisualElement.HeightRequestProperty, Value = 46 },
                   new Setter{ Property = VisualElement.WidthRequestProperty, Value = 46 },
                   new Setter{ Property = Button.PaddingProperty, Value = new Thickness(0) },
                   new Setter{ Property = View.MarginProperty, Value = new Thickness(0) },
                   new Setter{ Property = Button.FontFamilyProperty, Value = this["IconsFont"] },
                   new Setter{ Property = Button.FontSizeProperty, Value = 24 },
                   new Setter{ Property = Button.TextColorProperty, Value = Color.White },
                }
            };
            this["MenuButtonStyle"] = menuButtonStyle;

            var imageBackgroundStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                   new Setter{ Property = VisualElement.BackgroundColorProperty, Value = this["PRIVARIABlueColor"]},
                   new Setter{ Property = Frame.CornerRadiusProperty, Value = 0f},
                   new Setter{ Property = Frame.BorderColorProperty, Value = this["PRIVARIABlueColor"]},
                   new Setter{ Property = Frame.HasShadowProperty, Value = false}
                }
            };
            this["ImageBackgroundStyle"] = imageBackgroundStyle;

            var iconButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                   new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center},
                   new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                   new Setter{ Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent },
                   new Setter{ Property = Button.PaddingProperty, Value = new Thickness(0) },
                   new Setter{ Property = View.MarginProperty, Value = new Thickness(0) },
                   new Setter{ Property = Button.FontFamilyProperty, Value = this["IconsFont"] },
                   new Setter{ Property = Button.FontSizeProperty, Value = 24 },
                   new Setter{ Property = Button.TextColorProperty, Value = Color.White }
                }
            };
            this["IconButtonStyle"] = iconButtonStyle;

            //Page
            var pageTemplate = new Style(typeof(ContentPage))
            {
                Setters =
                {
                   new Setter{ Property = VisualElement.BackgroundColorProperty, Value = this["PRIVARIAWhiteColor"]}
                }
            };
            this["PageStyle"] = pageTemplate;

            //Button Styles
            var standardButtonStyle = new Style(typeof(Button))
            {
                Setters = {
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value =  this["PRIVARIABlueColor"]},
                    new Setter{ Property = Button.TextColorProperty, Value = this["PRIVARIAWhiteColor"]},
                    new Setter{ Property = Button.CornerRadiusProperty, Value = 4}
                }
            };
            this["StandardButtonStyle"] = standardButtonStyle;

            var funcButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value = this["PRIVARIABlueColor"]},
                    new Setter{ Property = Button.TextColorProperty, Value = this["PRIVARIAWhiteColor"]},
                    new Setter{ Property = Button.FontFamilyProperty, Value = this["IconsFont"]},
                    new Setter{ Property = Button.FontSizeProperty, Value = 55 },
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand},
                    new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand}
                }
            };
            this["FuncButtonStyle"] = funcButtonStyle;

            //Detail item styles
            var detailItemBorderStyle = new Style(typeof(BoxView))
            {
                Setters =
                {
                    new Setter{ Property = VisualElement.HeightRequestProperty, Value = 1},
                    new Setter{ Property = BoxView.ColorProperty, Value = this["PRIVARIAUltraLightColor"]},
                    new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.End},
                }
            };
            this["DetailItemBorderStyle"] = detailItemBorderStyle;

            var detailItemLabelStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = Label.TextColorProperty, Value = this["PRIVARIAGrayColor"]},
                    new Setter{ Property = Label.FontSizeProperty, Value = 14},
                    new Setter{ Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
                    new Setter{ Property = VisualElement.WidthRequestProperty, Value = 80},
                    new Setter{ Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center}
                }
            };
            this["DetailItemLabelStyle"] = detailItemLabelStyle;

            var detailItemTextStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = Label.TextColorProperty, Value = this["PRIVARIAGrayColor"]},
                    new Setter{ Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
                    new Setter{ Property = Label.FontSizeProperty, Value = 14},
                    new Setter{ Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Start},
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.StartAndExpand},
                    new Setter{ Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center}
                }
            };
            this["DetailItemTextStyle"] = detailItemTextStyle;

            var detailItemCopyButtonStyle = new Style(typeof(Button))
            {
                Setters =
                {
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent},
                    new Setter{ Property = Button.FontFamilyProperty, Value = this["IconsFont"]},
                    new Setter{ Property = Button.TextColorProperty, Value = this["PRIVARIAGrayColor"] },
                    new Setter{ Property = Button.FontSizeProperty, Value = 18 },
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.End},
                    new Setter{ Property = Button.TextProperty, Value = this["CopyButtonIcon"]},
                    new Setter{ Property = Button.PaddingProperty, Value = new Thickness(0)}
                }
            };
            this["DetailItemCopyButtonStyle"] = detailItemCopyButtonStyle;

            //Glyph Label styling
            var glyphLabelTemplate = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent},
                    new Setter{ Property = Label.FontFamilyProperty, Value = this["IconsFont"]},
                    new Setter{ Property = Label.TextColorProperty, Value = this["PRIVARIAGrayColor"]},
                    new Setter{ Property = Label.FontSizeProperty, Value = 18}
                }
            };
            this["GlyphLabel"] = glyphLabelTemplate;

            var syncStatusGlyphLabelTemplate = new Style(typeof(Label))
            {
                BasedOn = glyphLabelTemplate,
                Setters =
                {
                    new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter{ Property = Label.FontSizeProperty, Value = 10},
                    new Setter{ Property = Label.TextProperty, Value = this["SyncIcon"] }
                }
            };
            this["SyncStatusGlyphLabel"] = syncStatusGlyphLabelTemplate;

            //Detail View layout styling
            var detailViewMainGridStyle = new Style(typeof(Grid))
            {
                Setters =
                {
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value =  this["PRIVARIAWhiteColor"]},
                    new Setter{ Property = Grid.ColumnSpacingProperty, Value = 0.0d},
                    new Setter{ Property = Grid.RowSpacingProperty, Value = 0.0d},
                    new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand}
                }
            };
            this["DetailViewMainGridStyle"] = detailViewMainGridStyle;

            var detailItemTextLargeStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = Label.TextColorProperty, Value = this["PRIVARIABlackColor"]},
                    new Setter{ Property = Label.FontAttributesProperty, Value = FontAttributes.Bold},
                    new Setter{ Property = Label.FontSizeProperty, Value = 16},
                }
            };
            this["DetailItemTextLargeStyle"] = detailItemTextLargeStyle;

            var popUpFrameStyle = new Style(typeof(Frame))
            {
                Setters =
                {
                    new Setter{ Property = Frame.CornerRadiusProperty, Value = 8f},
                    new Setter{ Property = VisualElement.BackgroundColorProperty, Value = this["PRIVARIAWhiteColor"]},
                    new Setter{ Property = Frame.HasShadowProperty, Value = true},
                    new Setter{ Property = Layout.PaddingProperty, Value = new Thickness(10)}
                }
            };
            this["PopupFrameStyle"] = popUpFrameStyle;

            var rankIconStyle = new Style(typeof(Label))
            {
                Setters =
                {
                    new Setter{ Property = Label.TextColorProperty, Value =  this["PRIVARIAWhiteColor"]},
                    new Setter{ Property = Label.FontFamilyProperty, Value = this["IconsFont"]},
                    new Setter{ Property = Label.FontSizeProperty, Value = 20},
                    new Setter{ Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Start},
                    new Setter{ Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center},
                    new Setter{ Property = VisualElement.WidthRequestProperty, Value = 24},
                    new Setter{ Property = Label.TextProperty, Value = this["TrophyIcon"]}
                }
            };
            this["RankIconStyle"] = rankIconStyle;
        }
    }
}
