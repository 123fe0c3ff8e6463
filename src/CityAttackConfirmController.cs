/*
 * View controller holding a reference to the city attack confirmation widget.
 */
namespace Jalsato.Service.Noraneco
{
	public class CityAttackConfirmController : NoranecoViewController
	{
		public CityAttackConfirmAttackConfirmWidget cityAttackConfirmAttackConfirmWidget;
	}
}
