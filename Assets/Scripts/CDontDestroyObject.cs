using UnityEngine;

public class CDontDestroyObject : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Object[] objs = FindObjectsOfType(GetType());

		// The count includes this object, so two or more means another instance exists; only the
		// first survives scene loads.
		if (objs.Length >= 2){
			DestroyObject(this.gameObject);
		}else{
			DontDestroyOnLoad(this);				
		}
	}

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void DestroyObject(GameObject DelObject)
    {
        Destroy(DelObject);
    }
}
