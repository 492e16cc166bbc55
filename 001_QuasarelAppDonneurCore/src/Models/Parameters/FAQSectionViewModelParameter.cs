/*
 * Passes a FAQ section to the section page; the parameterless constructor leaves it null.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class FAQSectionViewModelParameter
    {
        public FAQSectionViewModelParameter() { }
        public FAQSectionViewModelParameter(FaqSection section) =>  Section = section;
        public FaqSection Section { get; set; }
    }
}
