/*
 * Loads contact-page content for donation places from the platform API and turns it into
 * HomeOfDonation models, keeping the list in an instance field so later calls reuse it. ReadXml
 * splits each entry's XML body into styled FormattedText pieces. Titles in those pieces get their
 * color from the Colors resource dictionary and a style chosen by heading level.
 * ConvertDocumentToHtml walks an XDocument and renames emphasis and para elements to HTML tags in
 * place, stripping their attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using Xamarin.Forms;
using Color = Xamarin.Forms.Color;
using System.Xml;
using System.Xml.Linq;

namespace Quasarel.AppDonneur.Core.Services
{
	#region CMSService

	public class CMSService : WebClientServiceBase, ICMSService
	{
        private const string _getContactActionName = "content-load/contact_page";

		#region Fields
		private readonly Uri _baseUri;

		/// <summary>
		/// Liste des lieux de don récupérée via l'API.
		/// </summary>
		private List<HomeOfDonation> _homeOfDonations = null;
		/// <summary>
		/// Built once in the constructor; GetHomeDonation reads its "MidnightBlue" entry as the
		/// title color for every parsed entry.
		/// </summary>
		private ResourceDictionary colors;
       

        /// <summary>
        /// Cache service.
        /// </summary>
        private ICacheService _cacheService;

		#endregion

		#region Constructors

		public CMSService(
			IAuthentificationService authentificationService,
            ICacheService cacheService) : base(authentificationService)
		{
			_baseUri = new Uri(AppConfig.ApiEzPlateform);
            _cacheService = cacheService;
			colors = new Colors();
        }

		#endregion

		#region Methods

		public async Task<IEnumerable<HomeOfDonation>> GetHomeDonation()
		{
			// The list is refilled when it is null or empty, so an API response with no entries
			// leads to a new request on every call.
			if (_homeOfDonations == null || !_homeOfDonations.Any())
			{
				// The action name is resolved against the base URI with standard Uri rules, so it
				// replaces the last path segment unless the configured base ends with a slash.
				Uri actionUri = new Uri(_baseUri, _getContactActionName);
				var result = await Get<Dictionary<string, EzHomeOfDonationObject>>(actionUri.ToString(), false);
				_homeOfDonations = new List<HomeOfDonation>();
				// Entries follow the enumeration order of the returned dictionary's values; the
				// keys are not used.
				foreach (var ez in result.Values)
				{
					HomeOfDonation homeOfDonation = new HomeOfDonation()
					{
						Title = ez.Titre_contact_page.Text,
						DetailsHtml = ez.Texte_contact_page.XmlToHtml
					};

					// ReadXml returns a list for any XML it can load, possibly empty, so Details
					// is set on each entry built here.
					var items = ReadXml(ez.Texte_contact_page.Xml, (Color)colors["MidnightBlue"]);
					if (items != null)
                       homeOfDonation.Details = new System.Collections.ObjectModel.ObservableCollection<FormattedText>(items);
					_homeOfDonations.Add(homeOfDonation);
				}
			}

			return _homeOfDonations;
		}

		/// <summary>
		/// Lit le xml d'un contenu
		/// </summary>
		/// <param name="xml"></param>
		/// <param name="titleColor"></param>
		/// <returns>Les textes formatés</returns>
		private IEnumerable<FormattedText> ReadXml(string xml, Color titleColor)
		{
			//Lire le contenu xml
			List<FormattedText> formattedTexts = new List<FormattedText>();
			var labelStyle = new LabelStyle();
			XmlDocument document = new XmlDocument();
			document.LoadXml(xml);

			// Only direct children of the root become entries, and InnerText flattens any nested
			// markup inside each one, so inline formatting within a child is not kept.
			foreach (XmlNode item in document.DocumentElement.ChildNodes)
			{
				var formatted = new FormattedText
				{
					Text = item.InnerText,
					TextColor = Color.Black,
					StyleLabel = (Style)labelStyle["LabelNormal"],
				};
				// Example: a title with ezxhtml:level="2" gets the Title2 style and the title
				// color; a level outside 1 to 6 keeps LabelNormal but is still marked as a title
				// with the title color. The attribute is looked up by its qualified name, so the
				// prefix must match exactly.
				if (item.Name == "title")
				{
					formatted.IsTitle = true;
					formatted.TextColor = titleColor;
					var level = int.Parse(item.Attributes["ezxhtml:level"].Value);
					switch (level)
					{
						case 1:
							formatted.StyleLabel = (Style)labelStyle["Title1"];
							break;
						case 2:
							formatted.StyleLabel = (Style)labelStyle["Title2"];
							break;
						case 3:
							formatted.StyleLabel = (Style)labelStyle["Title3"];
							break;
						case 4:
							formatted.StyleLabel = (Style)labelStyle["Title4"];
							break;
						case 5:
							formatted.StyleLabel = (Style)labelStyle["Title5"];
							break;
						case 6:
							formatted.StyleLabel = (Style)labelStyle["Title6"];
							break;
					}
				}
				formattedTexts.Add(formatted);
			}
			return formattedTexts;
		}

		private void ConvertDocumentToHtml(XDocument document)
		{
            ConvertXElementToHtml(document.Root);
		}

		private void ConvertXElementToHtml(XElement xElement)
		{
			if (xElement != null)
			{
				// Names are compared by local name ignoring case, so a namespaced or differently
				// cased emphasis element also matches.
				if (xElement.Name.LocalName.Equals("emphasis", StringComparison.OrdinalIgnoreCase))
				{
					// The role picks the HTML tag: strong gives strong, underlined gives u,
					// strikedthrough gives s, and any other value or a missing role gives em; all
					// attributes are then dropped.
					var attribute = xElement.Attributes()?.FirstOrDefault(a => a.Name.LocalName.Equals("role", StringComparison.OrdinalIgnoreCase))?.Value;
					if(!string.IsNullOrEmpty(attribute))
					{
						switch (attribute.ToString())
						{
							case "strong":
								xElement.Name = "strong";
								break;
							case "underlined":
								xElement.Name = "u";
								break;
							case "strikedthrough":
								xElement.Name = "s";
								break;
							default:
                                xElement.Name = "em";
								break;
						}
					}
					else
					{
                        xElement.Name = "em";
					}

					xElement.RemoveAttributes();
				}
				else if (xElement.Name.LocalName.Equals("para", StringComparison.OrdinalIgnoreCase))
				{
                    // para becomes p, while section below keeps its name and only loses its
                    // attributes.
                    xElement.Name = "p";
                    xElement.RemoveAttributes();
				}
				else if (xElement.Name.LocalName.Equals("section", StringComparison.OrdinalIgnoreCase))
				{
                    xElement.RemoveAttributes();
				}

				// Descendants returns every nested level, not just direct children, so nested
				// elements are visited again by each ancestor's call; renamed elements no longer
				// match emphasis or para, so the repeat visits only strip attributes again.
				var xElements = xElement.Descendants();
				if (xElements != null && xElements.Any())
				{
					foreach (var item in xElements)
					{
						ConvertXElementToHtml(item);
					}
				}
			}
		}

		#endregion
    }
	#endregion
}
