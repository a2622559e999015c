/*
 * Spawns waves of monsters around this object for the sector data assigned through SectorVO, whose
 * setter starts the first wave. GenerateMonster places up to RegenCount monsters, each with a
 * spawn effect and a one-to-two-second pause after it. DecreaseMonster is called as monsters die,
 * and when the live count reaches zero, StartMonsterGen waits a regen delay, resets the count and
 * runs GenerateMonster again. m_bGen marks a running wave or pending regen so only one is
 * scheduled at a time.
 */
using UnityEngine;
using System.Collections;   
using System.Collections.Generic;

public class CSectorController : MonoBehaviour 
{
	private CSectorVO m_sectorVO;

    public CSectorVO SectorVO
    {
        set { m_sectorVO = value; Init(); }
    }
	
	private int m_nMonCnt = 0;	
	
	private Transform m_trnfMonPrf;
	private Transform m_trnfRoot;

    private Transform m_trnfEff;
	
	/// <summary>
	/// True while a wave is spawning or a regen is pending; DecreaseMonster checks it so a death
	/// during spawning does not schedule a second wave.
	/// </summary>
	private bool m_bGen = false;
	
	void Awake()
	{
        m_trnfMonPrf = Resources.Load("FreeMonster", typeof(Transform)) as Transform;	
	}
	
	void Start () {
	}

    void Update()
    {
    }
	
	void Init()
	{		
		m_bGen = true;
		this.StartCoroutine("GenerateMonster");		
	}	
		
	IEnumerator GenerateMonster()
	{
        int nBossCnt = 0;

        m_trnfEff = CGameProxy.Instance.GetAssetBundle("Effects001.unity3d").Load("rpmfx_buff01_red", typeof(Transform)) as Transform;
        	
		for(int i = 0 ; i < m_sectorVO.RegenCount ; i++)
		{
			CMonsterVO monVO = m_sectorVO.GetRandomMonster();    		
            if (monVO != null)
            {
                // Only the first boss rolled in a wave spawns; later boss rolls, like null rolls,
                // use up their iteration, so a wave can hold fewer than RegenCount monsters.
                if (monVO.Type == "B")
                {
                    if (nBossCnt == 0)
                    {
                        nBossCnt++;
                    }
                    else
                    {
                        continue;
                    }
                }

                // The offset is local to this object, with the circle's y mapped to z so monsters
                // stay on its horizontal plane.
                Vector2 monPos = Random.insideUnitCircle * (m_sectorVO.Radius);
                Transform trnf = Instantiate(m_trnfMonPrf, new Vector3(0f, 0f, 0f), Quaternion.identity) as Transform;
                trnf.parent = gameObject.transform;
                trnf.localPosition = new Vector3(monPos.x, 0f, monPos.y);

                CFreeMonster mon = trnf.GetComponent<CFreeMonster>();
                mon.Monster = monVO;

                Transform trnfEff = Instantiate(m_trnfEff, trnf.position, Quaternion.identity) as Transform;
                Destroy(trnfEff.gameObject, 2f);

                m_nMonCnt++;

                float fRnd = Random.Range(1f, 2f);
                yield return new WaitForSeconds(fRnd);
            }
		}
		
		m_bGen = false;
		// A wave where nothing spawned would never see a death, so the regen is scheduled here
		// instead.
		if (m_nMonCnt == 0)
		{
			m_bGen = true;
			this.StartCoroutine("StartMonsterGen", m_sectorVO.GetRandomRegenTime());
		}
		yield return null;
	}

    

    //몬스터가 죽으면
    public void DecreaseMonster()
    {
        if (m_nMonCnt > 0)
        {
            m_nMonCnt--;
           
            if (m_nMonCnt == 0)
            {
                if (!m_bGen)
                {
                    m_bGen = true;

                    this.StartCoroutine("StartMonsterGen", m_sectorVO.GetRandomRegenTime());
                }
            }
        }
    }
    
    
    IEnumerator StartMonsterGen( int nSec )
    {
        yield return new WaitForSeconds(nSec);

        // The count is cleared before the new wave starts counting its spawns.
        m_nMonCnt = 0;

        this.StartCoroutine("GenerateMonster");
    }

	
	
}
