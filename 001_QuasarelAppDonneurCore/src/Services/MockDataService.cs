/*
 * Provides fixed in-memory lists of French department labels and country names, each behind an
 * async method. Neither method does any I/O or reads shared state. Each call builds and returns a
 * new list, so a caller that edits its copy does not affect later calls. Because the awaited task
 * has already completed, both methods finish synchronously.
 */
namespace Quasarel.AppDonneur.Core.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Keeps no fields, so one instance can serve any number of callers, and calls do not depend on
    /// order.
    /// </summary>
    public class MockDataService
    {
        /// <summary>
        /// Returns the department labels as one flat list. It has no filtering or sorting
        /// parameters, so callers that want a subset or a different order must work on the returned
        /// list.
        /// </summary>
        public async Task<List<string>> GetDepartment()
        {
            // Each entry is a code, a space, an en dash, a space and a name, as in "01 – Ain".
            // Code that splits on a plain hyphen will not separate the two parts, and names such
            // as "Côte-d'Or" contain hyphens of their own. Corsica appears as "2A" and "2B"
            // between 19 and 21, and the overseas entries use three-digit codes. The order is the
            // list order and is not sorted by string comparison.
            var department = new List<string>
            {
                "01 – Ain", "02 – Aisne", "03 – Allier", "04 – Alpes-de-Haute-Provence", "05 – Hautes-Alpes", "06 – Alpes-Maritimes", "07 – Ardèche", "08 – Ardennes", "09 – Ariège", "10 – Aube",
                "11 – Aude", "12 – Aveyron", "13 – Bouches-du-Rhône", "14 – Calvados", "15 – Cantal", "16 – Charente", "17 – Charente-Maritime", "18 – Cher", "19 – Corrèze",
                "2A – Corse-du-Sud", "2B – Haute-Corse", "21 – Côte-d'Or",
                "22 – Côtes-d'Armor", "23 – Creuse", "24 – Dordogne", "25 – Doubs", "26 – Drôme", "27 – Eure", "28 – Eure-et-Loir", "29 – Finistère",
                "30 – Gard", "31 – Haute-Garonne", "32 – Gers", "33 – Gironde", "34 – Hérault", "35 – Ille-et-Vilaine", "36 – Indre", "37 – Indre-et-Loire",
                "38 – Isère", "39 – Jura", "40 – Landes", "41 – Loir-et-Cher", "42 – Loire", "43 – Haute-Loire", "44 – Loire-Atlantique", "45 – Loiret", "46 – Lot",
                "47 – Lot-et-Garonne", "48 – Lozère", "49 – Maine-et-Loire", "50 – Manche", "51 – Marne",
                "52 – Haute-Marne", "53 – Mayenne", "54 – Meurthe-et-Moselle", "55 – Meuse", "56 – Morbihan", "57 – Moselle", "58 – Nièvre", "59 – Nord", "60 – Oise",
                "61 – Orne", "62 – Pas-de-Calais", "63 – Puy-de-Dôme", "64 – Pyrénées-Atlantiques", "65 – Hautes-Pyrénées", "66 – Pyrénées-Orientales", "67 – Bas-Rhin", "68 – Haut-Rhin",
                "69 – Rhône", "70 – Haute-Saône", "71 – Saône-et-Loire", "72 – Sarthe", "73 – Savoie", "74 – Haute-Savoie", "75 – Paris", "76 – Seine-Maritime", "77 – Seine-et-Marne",
                "78 – Yvelines", "79 – Deux-Sèvres", "80 – Somme", "81 – Tarn", "82 – Tarn-et-Garonne", "83 – Var", "84 – Vaucluse", "85 – Vendée", "86 – Vienne", "87 – Haute-Vienne",
                "88 – Vosges", "89 – Yonne", "90 – Territoire de Belfort", "91 – Essonne", "92 – Hauts-de-Seine", "93 – Seine-Saint-Denis", "94 – Val-de-Marne", "95 – Val-d'Oise",
                "971 – Guadeloupe", "972 – Martinique", "973 – Guyane", "974 – La Réunion", "976 – Mayotte",
            };

            // Awaiting an already completed task lets the method keep its async signature while
            // the list is built synchronously.
            await Task.FromResult(0);
            // The same values are rebuilt on every call rather than kept in a field.
            return department;
        }

        /// <summary>
        /// Returns the country names as one flat list, built in the same way as the department list
        /// and with no filtering or sorting parameters.
        /// </summary>
        public async Task<List<string>> GetCountry()
        {
            // Names are uppercase French without accents, as in "ALGERIE". FRANCE comes first,
            // followed by several neighbouring countries, and the alphabetical run starts after
            // them. Lookups against these values must match that exact form, since the method does
            // no normalisation.
            var country = new List<string>
            {
                "FRANCE", "ALLEMAGNE", "ANDORRE", "BELGIQUE", "ESPAGNE", "ITALIE", "LUXEMBOURG", "MONACO", "SUISSE", "AFGHANISTAN", "AFRIQUE DU SUD", "ALBANIE", "ALGERIE", "ANGOLA",
                "ANGUILLA", "ANTARCTIQUE", "ANTIGUA ET BARBUDA", "ANTILLES NEERLANDAISES", "ARABIE SAOUDITE", "ARGENTINE", "ARMENIE", "ARUBA", "AUSTRALIE", "AUTRICHE", "AZERBAIDJAN",
                "BAHAMAS", "BAHREIN", "BANGLADESH", "BARBADE", "BELARUS(BIELORUSSIE)", "BELIZE", "BENIN", "BERMUDES", "BHOUTAN", "BOLIVIE", "BONAIRE SAINT EUSTACHE ET SABA",
                "BOSNIE HERZEGOVINE", "BOTSWANA", "BRESIL", "BRUNEI", "BULGARIE", "BURKINA FASO", "BURUNDI", "CAMBODGE", "CAMEROUN", "CANADA", "CAP VERT", "CHILI", "CHINE",
                "CHRISTMAS ISLAND", "CHYPRE", "COLOMBIE", "COMORES", "CONGO", "COREE DU NORD", "COREE DU SUD", "COSTA RICA", "COTE D IVOIRE", "CROATIE", "CUBA", "CURACAO",
                "DANEMARK", "DJIBOUTI", "DOMINIQUE", "EGYPTE", "EL SALVADOR", "EMIRATS ARABES UNIS", "EQUATEUR", "ERYTHREE", "ESTONIE", "ETATS UNIS", "ETHIOPIE", "FIDJI", "FINLANDE",
                "GABON", "GAMBIE", "GEORGIE", "GEORGIE DU SUD", "GHANA", "GIBRALTAR", "GRECE", "GRENADE", "GROENLAND", "GUADELOUPE", "GUAM", "GUATEMALA", "GUERNESEY", "GUINEE",
                "GUINEE BISSAU", "GUINEE EQUATORIALE", "GUYANA", "GUYANE FRANCAISE", "HAITI", "HONDURAS", "HONG KONG", "HONGRIE", "ILE DE MAN", "ILE HEARD ET ILES MACDONALD",
                "ILE NORFOLK", "ILES ALAND", "ILES BOUVET", "ILES CAIMANS", "ILES COCO", "ILES COOK", "ILES FALKLAND", "ILES FEROES", "ILES MARIANNES DU NORD", "ILES MARSHALL",
                "ILES MINEURES ELOIGNEES DES ETATS UNIS", "ILES SALOMON", "ILES TURKS ET CAICOS", "ILES VIERGES BRITANNIQUES", "ILES VIERGES DES ETATS UNIS", "INDE", "INDONESIE",
                "IRAK", "IRAN", "IRLANDE", "ISLANDE", "ISRAEL", "JAMAIQUE", "JAPON", "JERSEY", "JORDANIE", "KAZAKHSTAN", "KENYA", "KIRGHIZSTAN", "KIRIBATI", "KOSOVO", "KOSOVO",
                "KOWEIT", "LAOS", "LESOTHO", "LETTONIE", "LIBAN", "LIBERIA", "LIBYE", "LIECHTENSTEIN", "LITUANIE", "MACAO", "MACEDOINE", "MADAGASCAR", "MALAISIE", "MALAWI",
                "MALDIVES", "MALI", "MALTE", "MAROC", "MARTINIQUE", "MAURICE", "MAURITANIE", "MAYOTTE", "MEXIQUE", "MICRONESIE", "MOLDAVIE", "MONGOLIE", "MONTENEGRO", "MONTSERRAT",
                "MOZAMBIQUE", "MYANMAR", "MYANMAR(BIRMANIE)", "NAMIBIE", "NAURU", "NEPAL", "NICARAGUA", "NIGER", "NIGERIA", "NIUE", "NORVEGE", "NOUVELLE CALEDONIE", "NOUVELLE ZELANDE",
                "OMAN", "OUGANDA", "OUZBEKISTAN", "PAKISTAN", "PALAOS", "PANAMA", "PAPOUASIE NOUVELLE GUINEE", "PARAGUAY", "PAYS BAS", "PEROU", "PHILIPPINES", "PITCAIRN", "POLOGNE",
                "POLYNESIE FRANCAISE", "PORTO RICO", "PORTUGAL", "QATAR", "REP.DEM.DU CONGO", "REPUBLIQUE CENTRAFRICAINE", "REPUBLIQUE DOMINICAINE", "REPUBLIQUE TCHEQUE", "REUNION",
                "ROUMANIE", "ROYAUME UNI", "RUSSIE", "RWANDA", "SAHARA OCCIDENTAL", "SAINT BARTHELEMY", "SAINT CHRISTOPHE ET NIEVES", "SAINT MARIN", "SAINT MARTIN",
                "SAINT MARTIN(PARTIE NEERLANDAISE)", "SAINT PIERRE ET MIQUELON", "SAINT VINCENT ET LES GRENADINES", "SAINTE HELENE", "SAINTE LUCIE", "SAMOA", "SAMOA AMERICAINES",
                "SAO TOME ET PRINCIPE", "SENEGAL", "SERBIE", "SERBIE ET MONTENEGRO", "SEYCHELLES", "SIERRA LEONE", "SINGAPOUR", "SLOVAQUIE", "SLOVENIE", "SOMALIE", "SOUDAN",
                "SOUDAN DU SUD", "SRI LANKA", "SUEDE", "SURINAME", "SVALBARD ET ILE MAYEN", "SWAZILAND", "SYRIE", "TADJIKISTAN", "TAIWAN", "TANZANIE", "TCHAD",
                "TERRES AUSTRALES FRANCAISES", "TERRITOIRE BRITANNIQUE DE L OCEAN INDIEN", "TERRIOIRE PALESTINIEN OCCUPE", "TERRITOIRES PALESTINIENS", "THAILANDE", "TIMOR LESTE", "TOGO",
                "TOKELAU", "TONGA", "TRINITE ET TOBAGO", "TUNISIE", "TURKMENISTAN", "TURQUIE", "TUVALU", "UKRAINE", "URUGUAY", "VANUATU", "VATICAN", "VENEZUELA", "VIETNAM", "WALLIS ET FUTUNA",
                "YEMEN", "YOUGOSLAVIE", "ZAMBIE", "ZIMBABWE"
            };
            // As in GetDepartment, awaiting a completed task only satisfies the async signature;
            // no real asynchronous work takes place.
            await Task.FromResult(0);
            // The caller receives its own list instance and may modify it freely.
            return country;
        }
    }
}
