/// <summary>
/// 다이아몬드 상품(돈으로 사는 상품, DivNo 9)의 서버 상품 번호
/// </summary>
public enum EGoodsNo
{
	BuyDiamond30 = 91,
	BuyDiamond55 = 92,
	BuyDiamond115 = 93,
	BuyDiamond240 = 94,
	BuyDiamond650 = 95,
}
