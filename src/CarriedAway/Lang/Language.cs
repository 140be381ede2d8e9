/*
 * Languages with implicit values 0 to 26 in declaration order, e.g. english is 7; reordering
 * members changes every later value.
 */
namespace CarriedAway.Lang
{
	public enum Language
    {
		arabic,
		bulgarian,
		schinese,
		tchinese,
		czech,
		danish,
		dutch,
		english,
		finnish,
		french,
		german,
		greek,
		hungarian,
		italian,
		japanese,
		koreana,
		norwegian,
		polish,
		portuguese,
		brazilian,
		romanian,
		russian,
		spanish,
		swedish,
		thai,
		turkish,
		ukrainian
    }
}
