using UnityEngine;

/// <summary>
/// CTutoPlayer가 쓰는 생성 함수: Object.Instantiate와 같다.
/// </summary>
public class PreObj
{
	public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
	{
		return Object.Instantiate(original, position, rotation);
	}
}
