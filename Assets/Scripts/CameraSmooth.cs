using UnityEngine;

/// <summary>
/// 메인 카메라: 플레이어(tag "Player")를 iniPos 만큼 떨어져서 부드럽게 따라가고, OnShakeCamera 메시지에 잠깐 흔들린다.
/// </summary>
public class CameraSmooth : MonoBehaviour
{
	/// <summary>
	/// 카메라 위치 = iniPos + 플레이어의 (x, 0, z)
	/// </summary>
	public Vector3 iniPos;

	/// <summary>
	/// 따라가는 속도
	/// </summary>
	public float m_fSmooth = 5.0f;

	Transform m_trnfTarget;
	bool m_bFocus;
	bool m_bOrg;
	Vector3 m_v3Shake;
	float m_fShakeTm;
	float m_fShakePow;

	/// <summary>
	/// true: 다른 연출(TweenPosition)이 카메라를 움직이는 중이라 따라가지 않는다.
	/// </summary>
	public bool Focus
	{
		get { return m_bFocus; }
		set { m_bFocus = value; }
	}

	/// <summary>
	/// true: 부드럽게 따라가지 않고 iniPos 자리에 바로 붙는다 (게임 종료 줌).
	/// </summary>
	public bool Org
	{
		set { m_bOrg = value; }
	}

	void Start()
	{
		GameObject gmObj = GameObject.FindWithTag("Player");
		if (gmObj == null)
			return;

		m_trnfTarget = gmObj.transform;
		SetInitPos();
	}

	/// <summary>
	/// 지금 카메라 자리를 플레이어 기준 위치(iniPos)로 삼는다.
	/// </summary>
	public void SetInitPos()
	{
		Vector3 v3Trgt = m_trnfTarget.position;
		iniPos = transform.position - m_v3Shake - new Vector3(v3Trgt.x, 0, v3Trgt.z);
	}

	void LateUpdate()
	{
		Vector3 v3Pos = transform.position - m_v3Shake;
		if (m_trnfTarget != null && !m_bFocus)
		{
			Vector3 v3To = iniPos + new Vector3(m_trnfTarget.position.x, 0, m_trnfTarget.position.z);
			v3Pos = m_bOrg ? v3To : Vector3.Lerp(v3Pos, v3To, Time.deltaTime * m_fSmooth);
		}

		m_v3Shake = Vector3.zero;
		if (m_fShakeTm > 0)
		{
			m_fShakeTm -= Time.deltaTime;
			m_v3Shake = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), 0) * m_fShakePow;
		}
		transform.position = v3Pos + m_v3Shake;
	}

	void OnShakeCamera()
	{
		m_fShakeTm = 0.3f;
		m_fShakePow = 0.15f;
	}

	void OnShakeSkillCamera()
	{
		m_fShakeTm = 0.5f;
		m_fShakePow = 0.3f;
	}
}
