/*
 * Holds a link and its label, plus a command that opens whatever link string is passed to it,
 * using the platform launcher.
 */
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
	public class LinkButton
	{
		public LinkButton(string url, string libelle)
		{
			this.Url = url;
			this.Libelle = libelle;
		}

		public string Url { get; set; }
		public string Libelle { get; set; }

		/// <summary>
		/// The command parameter is opened, not Url; a relative or malformed string makes the Uri
		/// constructor throw.
		/// </summary>
		public ICommand OnLinkClicked => new Command<string>(async link => await Launcher.OpenAsync(new System.Uri(link)));
	}
}
