/*
 * Builds the travel quiz page in code: a form with country, region and date inputs and a result
 * list, shown alternately by IsResultVisible and its inverse, with a busy overlay bound to IsBusy
 * on top.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Converters;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class QuizTravelView : ViewBase<QuizTravelViewModel, Quasarel.AppDonneur.Core.Controls.RootViewControl>
    {
        private FlexLayout progressStepperContainer;
        private AutoCompletePopup CountryComboBox;
        private AutoCompletePopup RegionComboBox;

        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBoolean", new InverseBooleanConverter());

            NavigationPage.SetBackButtonTitle(this, "");
            NavigationPage.SetHasNavigationBar(this, false);
            BackgroundColor = Color.White;

            var rootGrid = new Grid();

            // Quiz form
            var quizLayout = new StackLayout();
            quizLayout.SetBinding(VisualElement.IsVisibleProperty,
                new Binding("IsResultVisible", converter: (IValueConverter)Resources["InverseBoolean"]));

            var headerLayout = new StackLayout
            {
                BackgroundColor = (Color)FindResource("WhiteSmoke")
            };

            progressStepperContainer = new FlexLayout
            {
                StyleId = "progressStepperContainer",
                Direction = FlexDirection.Row,
                JustifyContent = FlexJustify.Center,
                AlignItems = FlexAlignItems.Center,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            var stepperView = new ContentView
            {
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start,
                Content = progressStepperContainer
            };
            headerLayout.Children.Add(stepperView);

            var subTitleLabel = new Label
            {
                Text = Translate("QuizTravelSubTitle"),
                Style = (Style)FindResource("LabelMediumBoldMidnightBlue"),
                FontSize = 20,
                Margin = new Thickness(20, 10)
            };
            headerLayout.Children.Add(subTitleLabel);
            quizLayout.Children.Add(headerLayout);

            var formLayout = new StackLayout
            {
                BackgroundColor = Color.White,
                Spacing = 0
            };

            var titleLabel = new Label
            {
                Style = (Style)FindResource("PageTitleStyle"),
                Margin = new Thickness(20, 20, 20, 0)
            };
            titleLabel.SetBinding(Label.TextProperty, "Title");
            formLayout.Children.Add(titleLabel);

            var separator = new BoxView
            {
                BackgroundColor = (Color)FindResource("GreySeparator"),
                HeightRequest = 1,
                Margin = new Thickness(20),
                VerticalOptions = LayoutOptions.Start
            };
            formLayout.Children.Add(separator);

            // Country
            var countryLayout = new StackLayout
            {
                Margin = new Thickness(20, 0),
                Spacing = 15
            };
            countryLayout.Children.Add(new Label
            {
                Text = Translate("QuizTravelCountry"),
                Style = (Style)FindResource("LabelNormalMidnightBlue")
            });

            CountryComboBox = new AutoCompletePopup { StyleId = "CountryComboBox" };
            CountryComboBox.SetValue(AutoCompletePopup.HintTextProperty, "Sélectionner un Pays");
            CountryComboBox.SetBinding(AutoCompletePopup.ItemsSourceProperty, "ContreIndicationCountryList");
            CountryComboBox.SetBinding(AutoCompletePopup.SelectedItemProperty,
                new Binding("SelectedContreIndicationCountry", BindingMode.TwoWay));
            CountryComboBox.Style = (Style)FindResource("AutoCompletePopupStyle");
            CountryComboBox.HintLabelStyle = (Style)FindResource("LabelNormalBoldMidnightBlue");
            CountryComboBox.SetValue(AutoCompletePopup.ItemTemplateProperty, CreateCountryCellTemplate());
            CountryComboBox.SetValue(AutoCompletePopup.SelectedItemTemplateProperty, CreateCountryItemTemplate());
            countryLayout.Children.Add(CountryComboBox);
            formLayout.Children.Add(countryLayout);

            // Region
            var regionLayout = new StackLayout
            {
                Margin = new Thickness(20, 20, 20, 0),
                Spacing = 15
            };
            regionLayout.SetBinding(VisualElement.IsVisibleProperty, "IsRegionSelectVisible");
            regionLayout.Children.Add(new Label
            {
                Text = Translate("QuizTravelRegion"),
                Style = (Style)FindResource("LabelNormalMidnightBlue")
            });

            RegionComboBox = new AutoCompletePopup { StyleId = "RegionComboBox" };
            RegionComboBox.SetValue(AutoCompletePopup.HintTextProperty, "Sélectionner une Région");
            RegionComboBox.SetBinding(AutoCompletePopup.ItemsSourceProperty, "ContreIndicationRegionList");
            RegionComboBox.SetBinding(AutoCompletePopup.SelectedItemProperty,
                new Binding("SelectedContreIndicationRegion", BindingMode.TwoWay));
            RegionComboBox.Style = (Style)FindResource("AutoCompletePopupStyle");
            RegionComboBox.HintLabelStyle = (Style)FindResource("LabelNormalBoldMidnightBlue");
            RegionComboBox.SetValue(AutoCompletePopup.ItemTemplateProperty, CreateRegionCellTemplate());
            RegionComboBox.SetValue(AutoCompletePopup.SelectedItemTemplateProperty, CreateRegionItemTemplate());
            regionLayout.Children.Add(RegionComboBox);
            formLayout.Children.Add(regionLayout);

            // Date
            var dateLayout = new StackLayout
            {
                Margin = new Thickness(20, 20, 20, 0)
            };
            dateLayout.SetBinding(VisualElement.IsVisibleProperty, "IsDateSelectVisible");
            dateLayout.Children.Add(new Label
            {
                Text = Translate("QuizTravelDate"),
                Style = (Style)FindResource("LabelNormalMidnightBlue")
            });

            var datePicker = new DatePicker
            {
                StyleId = "datePicker",
                HeightRequest = 50,
                TextColor = (Color)FindResource("MidnightBlue")
            };
            datePicker.SetBinding(DatePicker.DateProperty, new Binding("SelectedDateTime", BindingMode.TwoWay));
            dateLayout.Children.Add(datePicker);

            var showResultButton = new Button
            {
                Text = Translate("Next"),
                Style = (Style)FindResource("Stl.RedButton"),
                Margin = new Thickness(0, 10)
            };
            showResultButton.SetBinding(Button.CommandProperty, "ShowResultCommand");
            dateLayout.Children.Add(showResultButton);
            formLayout.Children.Add(dateLayout);

            quizLayout.Children.Add(new ScrollView { Content = formLayout });
            rootGrid.Children.Add(quizLayout);

            // Result
            var resultGrid = new Grid
            {
                BackgroundColor = Color.White,
                RowSpacing = 0
            };
            resultGrid.SetBinding(VisualElement.IsVisibleProperty, "IsResultVisible");
            resultGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            resultGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var resultHeader = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(10)
            };
            var resultTitleLabel = new Label
            {
                Style = (Style)FindResource("PageTitleStyle"),
                Margin = new Thickness(20, 20, 20, 0)
            };
            resultTitleLabel.SetBinding(Label.TextProperty, "Title");
            resultHeader.Children.Add(resultTitleLabel);
            resultHeader.Children.Add(new BoxView
            {
                BackgroundColor = (Color)FindResource("GreySeparator"),
                HeightRequest = 1,
                Margin = new Thickness(20, 20, 20, 0),
                VerticalOptions = LayoutOptions.Start
            });
            resultGrid.Children.Add(resultHeader);

            var resultList = new ListView
            {
                HasUnevenRows = true,
                SeparatorColor = Color.Transparent,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White
            };
            resultList.SetBinding(ListView.ItemsSourceProperty, "ContreIndicationsList");
            Grid.SetRow(resultList, 1);

            var answersControl = new ItemsControl
            {
                Margin = new Thickness(0, 20, 0, 0)
            };
            answersControl.SetBinding(ItemsControl.ItemsSourceProperty, "QuizTravelAnswerList");
            answersControl.SetValue(StackLayout.SpacingProperty, 10d);
            answersControl.SetValue(ItemsControl.ItemTemplateProperty, CreateAnswerItemTemplate());
            resultList.Header = answersControl;

            resultList.ItemTemplate = LoadDataTemplate();

            var footerLayout = new StackLayout
            {
                Margin = new Thickness(30, 20),
                Spacing = 20
            };

            var answerOkLayout = new StackLayout { Spacing = 5 };
            answerOkLayout.SetBinding(VisualElement.IsVisibleProperty, "IsAnswerOK");
            answerOkLayout.Children.Add(new Label
            {
                Text = Translate("QuizTravelResultOK"),
                Style = (Style)FindResource("LabelNormalMidnightBlue")
            });
            answerOkLayout.Children.Add(new Label
            {
                Text = Translate("QuizTravelResultOKBold"),
                Style = (Style)FindResource("LabelNormalBoldMidnightBlue")
            });
            footerLayout.Children.Add(answerOkLayout);

            var otherJourneyButton = new Button
            {
                Text = Translate("QuizTravelOtherJourney"),
                Style = (Style)FindResource("Stl.RedLightButton"),
                Margin = new Thickness(0, 20, 0, 0)
            };
            otherJourneyButton.SetBinding(Button.CommandProperty, "OtherJourneyCommand");
            otherJourneyButton.SetBinding(VisualElement.IsVisibleProperty, "IsAnswerOK");
            footerLayout.Children.Add(otherJourneyButton);

            var nextButton = new Button
            {
                Text = Translate("Next"),
                Style = (Style)FindResource("Stl.RedButton"),
                Margin = new Thickness(0)
            };
            nextButton.SetBinding(Button.CommandProperty, "NextCommand");
            footerLayout.Children.Add(nextButton);

            var footerGrid = new Grid();
            footerGrid.Children.Add(footerLayout);
            resultList.Footer = footerGrid;

            resultGrid.Children.Add(resultList);
            rootGrid.Children.Add(resultGrid);

            var busyIndicator = new BusyIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            rootGrid.Children.Add(busyIndicator);

            SetValue(ContentProperty, rootGrid);
        }

        private object FindResource(string key)
        {
            // Looks in the page dictionary first, so keys added at the top of InitializeComponent
            // shadow application resources; an unknown key returns null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }

        private static string Translate(string key)
        {
            return (string)((IMarkupExtension)new TranslateExtension { Text = key }).ProvideValue(null);
        }
    }
}
