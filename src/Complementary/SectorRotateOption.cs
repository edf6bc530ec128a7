/*
 * Sector rotation modes; FixedToGroup is zero, so it is the default.
 */
namespace TelmeLor.Complementary
{
	public enum SectorRotateOption
	{
		FixedToGroup,//<! 管理しているグループ位置そのまま
		
		Independent//<! グループとは独立して、切り替わる位置を固定
	}
}
