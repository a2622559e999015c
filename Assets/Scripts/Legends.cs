/// <summary>
/// 장비 전설 옵션 코드 (CEquipmentVO.LegendCode). 0 = 없음
/// </summary>
public enum Legends
{
	criticalDmg = 1,
	attackSpeed,
	attackPower,
	bonusExpr,
	defense,
	movingSpeed,
	recoveryHP,
	bonusGold,
	bonusJewel
}
