/*
 * News item: title, date, Chapo_actu, image and body, each held in an Ez wrapper type.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
	public class EzNews
	{
		public EzString Titre_actu { get; set; }

		public EzDate Date_actu { get; set; }

		public EzXml Chapo_actu { get; set; }

		public EzImage Image_actu { get; set; }

		public EzXml Texte_actu { get; set; }
	}
}
