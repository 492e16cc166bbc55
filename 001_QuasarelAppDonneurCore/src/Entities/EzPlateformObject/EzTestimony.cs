/*
 * Testimony entry: an EzString title and EzXml content.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
	public class EzTestimony
	{
		public EzString Titre { get; set; }

		public EzXml Content { get; set; }
	}
}
