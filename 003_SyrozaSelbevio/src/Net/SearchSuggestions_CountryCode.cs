/*
 * Two-letter country codes in no alphabetical order, so each value is its position: BE is 0, FR is
 * 1 and IL is last at 84. Reordering them changes the values.
 */
namespace Syroza.Selbevio.Net {
    public enum SearchSuggestions_CountryCode {
		BE, FR, BB, BM, BO, JM, WS, BR, FI, FJ,
		NI, NL, NO, VU, NZ, LU, AI, NR, GT, CO,
		GR, CL, CA, GY, CZ, CY, GD, GB, CR, HU,
		SR, SV, SK, SI, KY, SG, SE, DO, DM, DK,
		HR, DE, HT, KN, HK, CH, HN, LC, PT, TT,
		PY, LI, LV, TO, LT, PA, PG, TH, PE, PH,
		TC, PL, VC, VE, AG, VG, EE, IS, IT, EC,
		ZA, AR, AU, AT, AW, IN, IE, ID, ES, UY,
		MC, US, MY, MX, IL
    }
}
