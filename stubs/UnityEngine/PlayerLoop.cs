// Stand-in for the Unity player loop: the scene's objects, the script messages (Awake … OnDestroy), coroutines,
// SendMessage, Instantiate, end-of-frame destruction and level swaps. Driven by Engine (the host side).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class PlayerLoop
	{
		internal static List<Transform> s_lstRoot = new List<Transform>();
		internal static List<MonoBehaviour> s_lstBhv = new List<MonoBehaviour>();
		internal static List<Component> s_lstEngine = new List<Component>();
		internal static List<Coroutine> s_lstCo = new List<Coroutine>();
		internal static List<KeyValuePair<Object, float>> s_lstKill = new List<KeyValuePair<Object, float>>();
		internal static List<Action> s_lstLater = new List<Action>();
		/// <summary>Components waiting for Awake while a scene or a copy is being built.</summary>
		internal static List<Component> s_lstDefer;
		/// <summary>Above 0 while the host builds an asset: new objects are prefabs, outside the scene.</summary>
		internal static int s_nAsset;
		internal static string s_sLevel;
		/// <summary>Bumped by every change of the scene's objects, names, tags or activity; the look-up index follows it.</summary>
		internal static int s_nVer;
		static int s_nIdxVer = -1;
		static List<GameObject> s_lstActive;
		static Dictionary<string, GameObject> s_dictName;
		static Dictionary<string, List<GameObject>> s_dictTag;
		internal static AsyncOperation s_opLevel;

		const BindingFlags ALL = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static Dictionary<(Type, string), List<MethodInfo>> s_dictMth = new Dictionary<(Type, string), List<MethodInfo>>();

		// ---------------------------------------------------------------- reflection and calls

		/// <summary>Instance methods of that name on the type and its bases, public or not, the most derived first.</summary>
		internal static List<MethodInfo> Methods(Type t, string name)
		{
			if (!s_dictMth.TryGetValue((t, name), out List<MethodInfo> lst)) {
				lst = new List<MethodInfo>();
				for (Type b = t; b != null && b != typeof(MonoBehaviour); b = b.BaseType)
					foreach (MethodInfo mi in b.GetMethods(ALL))
						if (mi.Name == name && !mi.IsGenericMethodDefinition && !lst.Exists(x => x.GetBaseDefinition() == mi.GetBaseDefinition())) lst.Add(mi);
				s_dictMth[(t, name)] = lst;
			}
			return lst;
		}

		static bool Fits(object arg, Type pt)
		{
			if (arg == null) return !pt.IsValueType;
			if (pt.IsInstanceOfType(arg)) return true;
			return arg is IConvertible && (pt.IsPrimitive || pt.IsEnum) && !(arg is string);
		}

		static object ConvertArg(object arg, Type pt)
		{
			if (arg == null || pt.IsInstanceOfType(arg)) return arg;
			return pt.IsEnum ? Enum.ToObject(pt, arg) : Convert.ChangeType(arg, pt);
		}

		/// <summary>The method to call for a message: with an argument, the one-parameter overload that takes it, else a parameterless one.</summary>
		static MethodInfo Pick(Type t, string name, object arg, bool bArg)
		{
			List<MethodInfo> lst = Methods(t, name);
			if (bArg)
				foreach (MethodInfo mi in lst) if (mi.GetParameters().Length == 1 && Fits(arg, mi.GetParameters()[0].ParameterType)) return mi;
			return lst.Find(mi => mi.GetParameters().Length == 0);
		}

		/// <summary>Calls a script's method; an exception is logged and the frame goes on, as in Unity.</summary>
		internal static object Call(object target, MethodInfo mi, object arg)
		{
			try {
				ParameterInfo[] pars = mi.GetParameters();
				return mi.Invoke(target, pars.Length == 0 ? null : new[] { ConvertArg(arg, pars[0].ParameterType) });
			}
			catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return null;
			}
		}

		static Dictionary<(Type, string), MethodInfo> s_dictMsg = new Dictionary<(Type, string), MethodInfo>();

		/// <summary>A parameterless message (Awake, Update …) to a script that has it.</summary>
		static object Message(MonoBehaviour mb, string name)
		{
			if (!s_dictMsg.TryGetValue((mb.GetType(), name), out MethodInfo mi)) s_dictMsg[(mb.GetType(), name)] = mi = Pick(mb.GetType(), name, null, false);
			return mi == null ? null : Call(mb, mi, null);
		}

		internal static void SendMessage(GameObject go, string name, object arg, bool bArg, SendMessageOptions opt)
		{
			bool bSent = false;
			if (go.activeInHierarchy)
				foreach (Component c in go.m_lstCmp.ToArray()) {
					if (!(c is MonoBehaviour) || !Object.Alive(c)) continue;
					MethodInfo mi = Pick(c.GetType(), name, arg, bArg);
					if (mi == null) continue;
					bSent = true;
					Call(c, mi, arg);
				}
			if (!bSent && opt == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver! (" + go.name + ")");
		}

		// ---------------------------------------------------------------- lifecycle

		static bool IsActive(Component c) { return Object.Alive(c) && c.m_go.activeInHierarchy; }

		/// <summary>Awake (once) and OnEnable of a script whose object is active.</summary>
		static void Awaken(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || !IsActive(mb)) return;
			if (!mb.m_bAwoken) {
				mb.m_bAwoken = true;
				Message(mb, "Awake");
			}
			if (mb.m_bEnabled && !mb.m_bOnEnabled && IsActive(mb)) {
				mb.m_bOnEnabled = true;
				Message(mb, "OnEnable");
			}
		}

		static void Disable(MonoBehaviour mb)
		{
			if (!mb.m_bOnEnabled) return;
			mb.m_bOnEnabled = false;
			Message(mb, "OnDisable");
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.m_bAwoken) return;
			if (b.m_bEnabled) Awaken(mb);
			else Disable(mb);
		}

		static void Subtree(Transform t, List<GameObject> lst)
		{
			lst.Add(t.m_go);
			foreach (Transform c in t.m_lstChild) Subtree(c, lst);
		}

		/// <summary>Applies a change (SetActive, reparenting) and gives the objects whose activity changed their messages.</summary>
		internal static void ChangeActive(GameObject go, Action change)
		{
			if (go.m_bAsset) {
				change();
				return;
			}
			s_nVer++;
			List<GameObject> lst = new List<GameObject>();
			Subtree(go.m_trnf, lst);
			bool[] arrWas = lst.ConvertAll(g => g.activeInHierarchy).ToArray();
			change();
			for (int i = 0; i < lst.Count; i++) {
				bool bNow = lst[i].activeInHierarchy;
				if (bNow == arrWas[i]) continue;
				foreach (Component c in lst[i].m_lstCmp.ToArray()) {
					MonoBehaviour mb = c as MonoBehaviour;
					if (bNow) {
						if (s_lstDefer != null) s_lstDefer.Add(c);
						else Awaken(c);
					}
					else if (mb != null) {
						Disable(mb);
						mb.StopAllCoroutines();
					}
				}
			}
		}

		internal static Component AddComponent(GameObject go, Type type, bool bAwake)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.m_go = go;
			go.m_lstCmp.Add(c);
			if (go.m_bAsset) return c;
			if (c is MonoBehaviour) s_lstBhv.Add((MonoBehaviour)c);
			if (Overrides(type, "EngineUpdate")) s_lstEngine.Add(c);
			c.OnAdded();
			if (!bAwake) return c;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				GetComponent(go, rc.m_Type0, true);
			if (s_lstDefer != null) s_lstDefer.Add(c);
			else Awaken(c);
			return c;
		}

		static bool Overrides(Type t, string name)
		{
			MethodInfo mi = t.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic);
			return mi != null && mi.DeclaringType != typeof(Component);
		}

		/// <summary>
		/// Whether GetComponent adds the type when absent: components the scene would hold are the engine's own
		/// (namespace UnityEngine) and the stand-in kits' marked [SceneHeld]; the game's scripts are never added.
		/// </summary>
		internal static bool IsStandIn(Type t)
		{
			return t.Namespace == "UnityEngine" || t.IsDefined(typeof(SceneHeldAttribute), true);
		}

		/// <summary>
		/// When the object lacks the type, this adds one if bAdd is set, the object is alive and
		/// the type is an engine or [SceneHeld] type other than a renderer. Unity's GetComponent
		/// returns null instead.
		/// </summary>
		internal static Component GetComponent(GameObject go, Type type, bool bAdd)
		{
			foreach (Component c in go.m_lstCmp) if (type.IsInstanceOfType(c) && Object.Alive(c)) return c;
			// A renderer is art, held only where the table gives it: code that tests for one finds none elsewhere.
			return bAdd && IsStandIn(type) && !typeof(Renderer).IsAssignableFrom(type) && Object.Alive(go) ? AddComponent(go, type, true) : null;
		}

		internal static Component GetComponentInChildren(GameObject go, Type type)
		{
			List<GameObject> lst = new List<GameObject>();
			Subtree(go.m_trnf, lst);
			foreach (GameObject g in lst)
				if (g.activeInHierarchy || g == go) {
					Component c = GetComponent(g, type, false);
					if (c != null) return c;
				}
			return GetComponent(go, type, true);
		}

		internal static T[] GetComponents<T>(GameObject go, bool bChildren, bool bInactive) where T : Component
		{
			List<GameObject> lst = new List<GameObject>();
			if (bChildren) Subtree(go.m_trnf, lst);
			else lst.Add(go);
			List<T> lstOut = new List<T>();
			foreach (GameObject g in lst)
				if (bInactive || g.activeInHierarchy)
					foreach (Component c in g.m_lstCmp) if (c is T && Object.Alive(c)) lstOut.Add((T)c);
			return lstOut.ToArray();
		}

		// ---------------------------------------------------------------- finding

		/// <summary>Active objects of the scene, depth first from the roots (not to be changed by the caller).</summary>
		internal static List<GameObject> ActiveObjects()
		{
			if (s_nIdxVer == s_nVer) return s_lstActive;
			s_nIdxVer = s_nVer;
			s_lstActive = new List<GameObject>();
			foreach (Transform t in s_lstRoot) AddActive(t, s_lstActive);
			s_dictName = new Dictionary<string, GameObject>();
			s_dictTag = new Dictionary<string, List<GameObject>>();
			foreach (GameObject go in s_lstActive) {
				s_dictName.TryAdd(go.m_sName, go);
				if (!s_dictTag.TryGetValue(go.tag, out List<GameObject> lst)) s_dictTag[go.tag] = lst = new List<GameObject>();
				lst.Add(go);
			}
			return s_lstActive;
		}

		/// <summary>Active objects with the tag (not to be changed by the caller).</summary>
		internal static List<GameObject> Tagged(string tag)
		{
			ActiveObjects();
			// A tag that no active object carries gives an empty list in this stub, whether or not
			// the tag is defined. Unity's FindGameObjectsWithTag throws for an undefined tag.
			return s_dictTag.TryGetValue(tag, out List<GameObject> lst) ? lst : new List<GameObject>();
		}

		static void AddActive(Transform t, List<GameObject> lst)
		{
			if (!t.m_go.m_bActive || !Object.Alive(t)) return;
			lst.Add(t.m_go);
			foreach (Transform c in t.m_lstChild) AddActive(c, lst);
		}

		internal static List<Object> FindAll(Type type)
		{
			List<Object> lst = new List<Object>();
			foreach (GameObject go in ActiveObjects()) {
				if (type.IsInstanceOfType(go)) lst.Add(go);
				foreach (Component c in go.m_lstCmp)
					if (type.IsInstanceOfType(c) && Object.Alive(c)) lst.Add(c);
			}
			return lst;
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name.IndexOf('/') < 0) {
				ActiveObjects();
				return s_dictName.TryGetValue(name, out GameObject go) ? go : null;
			}
			string[] arrSeg = name.TrimStart('/').Split('/');
			foreach (Transform r in s_lstRoot.ToArray()) {
				if (r.m_go.m_sName != arrSeg[0] || !r.m_go.m_bActive) continue;
				Transform t = r;
				for (int i = 1; i < arrSeg.Length && t != null; i++)
					t = t.m_lstChild.Find(c => c.m_go.m_sName == arrSeg[i] && c.m_go.m_bActive);
				if (t != null) return t.m_go;
			}
			return null;
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator e, string name)
		{
			if (e == null) return null;
			if (!mb.m_go.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { m_e = e, m_mb = mb, m_sName = name };
			mb.m_lstCo.Add(co);
			s_lstCo.Add(co);
			Resume(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour mb, string name, object arg, bool bArg)
		{
			MethodInfo mi = Pick(mb.GetType(), name, arg, bArg);
			if (mi == null) {
				Debug.LogError("Coroutine '" + name + "' couldn't be started! (" + mb.GetType().Name + ")");
				return null;
			}
			return StartCoroutine(mb, Call(mb, mi, arg) as IEnumerator, name);
		}

		/// <summary>Runs a coroutine to its next yield and notes what it waits for.</summary>
		static void Resume(Coroutine co)
		{
			co.m_nFrame = Time.s_nFrame;
			bool bMore;
			try {
				bMore = co.m_e.MoveNext();
			}
			catch (Exception e) {
				Debug.LogException(e);
				bMore = false;
			}
			if (!bMore) {
				co.m_bDone = true;
				co.m_mb.m_lstCo.Remove(co);
				return;
			}
			object o = co.m_e.Current;
			co.m_oWait = o;
			if (o is WaitForSeconds) co.m_fUntil = Time.s_fTime + ((WaitForSeconds)o).m_fSeconds;
		}

		static bool Ready(Coroutine co)
		{
			if (co.m_nFrame >= Time.s_nFrame) return false;
			object o = co.m_oWait;
			if (o is WaitForSeconds) return Time.s_fTime >= co.m_fUntil;
			if (o is AsyncOperation) return ((AsyncOperation)o).isDone;
			// Any other yielded value, including null, a nested Coroutine or WaitForEndOfFrame,
			// resumes on the next frame. Unity waits for a yielded Coroutine to finish and resumes
			// WaitForEndOfFrame in the same frame.
			return true;
		}

		static void RunCoroutines()
		{
			foreach (Coroutine co in s_lstCo.ToArray()) {
				if (co.m_bDone) continue;
				if (!IsActive(co.m_mb)) {
					co.m_bDone = true;
					continue;
				}
				if (Ready(co)) Resume(co);
			}
			s_lstCo.RemoveAll(co => co.m_bDone);
		}

		// ---------------------------------------------------------------- copies

		/// <summary>A copy of a component's GameObject hierarchy with its components; references inside it point into the copy.</summary>
		internal static Object Instantiate(Component original, Vector3 pos, Quaternion rot)
		{
			GameObject goSrc = original.m_go;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> lstOuter = s_lstDefer;
			s_lstDefer = new List<Component>();
			GameObject goDst = CloneTree(goSrc.m_trnf, null, map);
			goDst.m_sName = goSrc.m_sName + "(Clone)";
			foreach (KeyValuePair<Object, Object> kv in map)
				if (kv.Key is Component && !(kv.Key is Transform)) CopyFields(kv.Key, kv.Value, map);
			Transform t = goDst.m_trnf;
			t.localPosition = pos;
			t.localRotation = rot;
			EndDefer(lstOuter);
			s_nVer++;
			return map[original];
		}

		static GameObject CloneTree(Transform src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.m_go.m_sName, s_nAsset > 0);
			go.tag = src.m_go.tag;
			go.layer = src.m_go.layer;
			go.m_bActive = src.m_go.m_bActive;
			go.m_trnf.m_bComplete = src.m_bComplete;
			map[src.m_go] = go;
			map[src] = go.m_trnf;
			if (parent != null) go.m_trnf.SetParent(parent);
			go.m_trnf.localPosition = src.localPosition;
			go.m_trnf.localRotation = src.localRotation;
			go.m_trnf.localScale = src.localScale;
			foreach (Component c in src.m_go.m_lstCmp)
				if (!(c is Transform) && Object.Alive(c)) {
					Component d = AddComponent(go, c.GetType(), false);
					if (go.activeInHierarchy && !go.m_bAsset) s_lstDefer.Add(d);
					map[c] = d;
				}
			foreach (Transform c in src.m_lstChild) CloneTree(c, go.m_trnf, map);
			return go;
		}

		internal static void EndDefer(List<Component> lstOuter)
		{
			List<Component> lst = s_lstDefer;
			s_lstDefer = lstOuter;
			if (lstOuter != null) lstOuter.AddRange(lst);
			else foreach (Component c in lst) Awaken(c);
		}

		/// <summary>
		/// Copies what Unity keeps of a component: for the game's scripts their public and [SerializeField] fields of
		/// serializable types; for the engine's and the stand-in kits' components every field.
		/// </summary>
		static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			bool bAll = IsStandIn(src.GetType());
			if (src is Behaviour) ((Behaviour)dst).m_bEnabled = ((Behaviour)src).m_bEnabled;
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(ALL)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
					if (bAll || ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && Serializable(f.FieldType)))
						f.SetValue(dst, Copy(f.GetValue(src), map, bAll, 0));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
			// Only UnityEngine structs count as serializable here, so Instantiate does not copy a
			// field holding a game's own [Serializable] struct, which Unity would copy.
			if (t.IsValueType) return t.Namespace == "UnityEngine";
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsClass && !t.IsAbstract && IsSerializable(t) && !typeof(Delegate).IsAssignableFrom(t);
		}

		static bool IsSerializable(Type t) { return t.IsDefined(typeof(SerializableAttribute), false); }

		static object Copy(object v, Dictionary<Object, Object> map, bool bAll, int nDepth)
		{
			if (v == null || v is string || v is ValueType) return v;
			if (v is Object) return map.TryGetValue((Object)v, out Object o) ? o : v;
			if (v is Delegate) {
				Delegate d = (Delegate)v;
				return d.Target is Object && map.TryGetValue((Object)d.Target, out Object t) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d;
			}
			Type type = v.GetType();
			if (v is Array) {
				Array a = (Array)((Array)v).Clone();
				for (int i = 0; i < a.Length; i++) a.SetValue(Copy(a.GetValue(i), map, bAll, nDepth), i);
				return a;
			}
			if (v is IList && type.IsGenericType) {
				IList l = (IList)Activator.CreateInstance(type);
				foreach (object x in (IList)v) l.Add(Copy(x, map, bAll, nDepth));
				return l;
			}
			if (v is IDictionary && type.IsGenericType) {
				IDictionary dict = (IDictionary)Activator.CreateInstance(type);
				foreach (DictionaryEntry kv in (IDictionary)v) dict[kv.Key] = Copy(kv.Value, map, bAll, nDepth);
				return dict;
			}
			// A plain object nested deeper than four levels, or of a type from another assembly,
			// is shared with the original rather than copied. Unity copies serialized classes into
			// the clone.
			if (nDepth > 3 || type.Assembly != typeof(Object).Assembly || !(bAll || IsSerializable(type))) return v;
			object c = RuntimeHelpers.GetUninitializedObject(type);
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(ALL)) f.SetValue(c, Copy(f.GetValue(v), map, bAll, nDepth + 1));
			return c;
		}

		// ---------------------------------------------------------------- destruction

		/// <summary>Destroys a GameObject (the only kind the game destroys) with its children and components.</summary>
		internal static void DestroyNow(Object o)
		{
			if (Object.Alive(o)) DestroyTree((GameObject)o, true);
		}

		static void Destroyed(MonoBehaviour mb)
		{
			if (mb.m_bDestroyed) return;
			Disable(mb);
			mb.StopAllCoroutines();
			if (mb.m_bAwoken) Message(mb, "OnDestroy");
		}

		static void DestroyTree(GameObject go, bool bTop)
		{
			if (go.m_bDestroyed) return;
			foreach (Component c in go.m_lstCmp.ToArray()) if (c is MonoBehaviour) Destroyed((MonoBehaviour)c);
			foreach (Transform t in go.m_trnf.m_lstChild.ToArray()) DestroyTree(t.m_go, false);
			foreach (Component c in go.m_lstCmp) c.m_bDestroyed = true;
			go.m_bDestroyed = true;
			s_nVer++;
			if (!bTop) return;
			Transform p = go.m_trnf.m_trnfParent;
			if (p != null) p.m_lstChild.Remove(go.m_trnf);
			else s_lstRoot.Remove(go.m_trnf);
		}

		// ---------------------------------------------------------------- frames and levels

		/// <summary>Destroys the roots not kept, then has the host build the level's objects, which then wake.</summary>
		internal static void SwapLevel(string name)
		{
			foreach (Transform r in s_lstRoot.ToArray()) if (!r.m_go.m_bKeep) DestroyNow(r.m_go);
			Application.s_sLevel = name;
			List<Component> lstOuter = s_lstDefer;
			s_lstDefer = new List<Component>();
			try {
				if (Engine.Scene != null) Engine.Scene(name);
			}
			finally {
				EndDefer(lstOuter);
			}
		}

		/// <summary>The Start pass also starts the behaviours that a Start call creates, as the Unity player does.</summary>
		static void EachScript(string name, bool bStart)
		{
			List<MonoBehaviour> lst = bStart ? s_lstBhv : new List<MonoBehaviour>(s_lstBhv);
			for (int i = 0; i < lst.Count; i++) {
				MonoBehaviour mb = lst[i];
				if (!mb.m_bAwoken || !mb.m_bEnabled || !IsActive(mb)) continue;
				if (bStart) {
					if (mb.m_bStarted) continue;
					mb.m_bStarted = true;
					IEnumerator e = Message(mb, "Start") as IEnumerator;
					if (e != null) StartCoroutine(mb, e, "Start");
				}
				else if (mb.m_bStarted) Message(mb, name);
			}
		}

		internal static void Step()
		{
			Time.s_nFrame++;
			Time.s_fTime += Time.deltaTime;
			Time.s_fReal += Engine.DeltaTime;
			s_lstBhv.RemoveAll(b => b.m_bDestroyed);
			s_lstEngine.RemoveAll(c => c.m_bDestroyed);
			Input.BeginFrame();
			Action[] arrLater = s_lstLater.ToArray();
			s_lstLater.Clear();
			foreach (Action a in arrLater) a();
			EachScript("Start", true);
			// FixedUpdate runs exactly once per Step in this stub, where Unity runs it on a fixed
			// time step, zero or more times a frame.
			EachScript("FixedUpdate", false);
			Physics.CheckTriggers();
			EachScript("Update", false);
			RunCoroutines();
			foreach (Component c in s_lstEngine.ToArray()) if (IsActive(c)) c.EngineUpdate();
			EachScript("LateUpdate", false);
			List<KeyValuePair<Object, float>> lstKill = s_lstKill.FindAll(kv => kv.Value <= Time.s_fTime);
			s_lstKill.RemoveAll(kv => kv.Value <= Time.s_fTime || !Object.Alive(kv.Key));
			foreach (KeyValuePair<Object, float> kv in lstKill) DestroyNow(kv.Key);
			if (s_sLevel != null) {
				string sLevel = s_sLevel;
				AsyncOperation op = s_opLevel;
				s_sLevel = null;
				s_opLevel = null;
				SwapLevel(sLevel);
				if (op != null) op.m_bDone = true;
			}
			Input.EndFrame();
		}
	}
}
