/*
 * Declares an empty internal class with no members.
 */
namespace Zensaro.Kiosk.Models
{
	internal class Enum
	{
	}
}
