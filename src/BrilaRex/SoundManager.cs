/*
 * Plays background music and sound effects as AudioSource objects under a sound node attached to
 * the object tagged GameManager, and saves each channel's mute flag in PlayerPrefs. Requests go
 * through GetAudio, which reuses or clones a pooled effect source or loads the clip through
 * ResourceManager, then hands the result to PlayBGMSource or PlayEffectSource, which accept either
 * a clip or a source. Music loops under the BGM node; effects play once and are pooled in
 * m_audios, which Update trims every m_checkInterval seconds.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace BrilaRex{
	public class SoundManager : BaseManager {

		private static string NAME_SOUND_NODE = "SOUND_NODE";
		private static string NAME_BGM_NODE = "BGM_NODE";
		private static string NAME_EFFECT_NODE = "EFFECT_NODE";

		public AudioMixerGroup m_bgmGroup;
		public AudioMixerGroup m_effectGroup;

		public float m_checkInterval = 3f;
		private float m_checkTimer = 0f;

		/// <summary>
		/// Effect sources available for reuse, matched by GameObject name; entries become null once
		/// Unity destroys their objects.
		/// </summary>
		public List<AudioSource> m_audios = new List<AudioSource>();

		private string KEY_MULT_BGM { get {return "MULT_BGM" ;} }
		private string KEY_MULT_EFFECT { get {return "MULT_EFFECT" ;} }
		private Transform m_bgmNode;
		private Transform m_effectNode;

		public bool m_bgmMute = false;
		public bool m_effectMute = false;

		private ResourceManager m_resManager;

		private ResourceManager RManager {
			get {
				if(m_resManager==null) {
					m_resManager=AppFacade.Instance.GetManager<ResourceManager>("ResourceManager");
				}
				return m_resManager;
			}
		}

		void Awake () {
			bool a=Init;
		}

		private bool m_inited = false;
		private bool Init {
			get {
				if(!m_inited) {
					GameObject game = GameObject.FindGameObjectWithTag("GameManager");
					if(game) {
						GameObject soundNode = new GameObject (NAME_SOUND_NODE);
						soundNode.transform.localPosition=Vector3.zero;
						soundNode.transform.SetParent (game.transform);
						
						m_bgmNode = new GameObject (NAME_BGM_NODE).transform;
						m_bgmNode.SetParent (soundNode.transform);
						m_bgmNode.localPosition=Vector3.zero;
						m_effectNode = new GameObject (NAME_EFFECT_NODE).transform;
						m_effectNode.SetParent (soundNode.transform);
						m_effectNode.localPosition=Vector3.zero;
					} else {
						Debug.LogError("Can not find Game Manager!!!");	
					}

					m_checkTimer = 0f;
					// Loads the saved mute flags before any source exists, so new sources start
					// with them.
					UpdateMuteState ();
					m_inited=true;
				}
				return m_inited;
			}
		}

		private void GetAudio(string name, bool fromPool, Action<UnityEngine.Object[]> callback)
		{
			if(callback==null){
				return;
			}


			AudioSource idleSource = null;
			AudioSource audioSource = null;
			if(fromPool)
			{
				// Scans every match: an idle one is used at once, otherwise the last busy match is
				// remembered for cloning.
				for(int i=0;i<m_audios.Count;i++) {
					if(m_audios[i]!=null && m_audios[i].name==name) {
						audioSource = m_audios[i];
						if(!m_audios[i].isPlaying)
						{
							idleSource = m_audios[i];
							break;
						}
					}
				}
			}

			// All same-named sources are busy, so a copy is made under the effect node and pooled;
			// overlapping plays of one effect get separate sources.
			if(!idleSource && audioSource)
			{
				idleSource=UnityEngine.Object.Instantiate(audioSource);
				idleSource.transform.SetParent(m_effectNode);
				idleSource.name=name;
				m_audios.Add(idleSource);
			}

			if(idleSource)
			{
				callback(new UnityEngine.Object[]{idleSource});
				return;
			}

			// Nothing pooled: the clip is loaded with this object as requester, which OnDestroy
			// uses to return it; if loading gives nothing, the callback is skipped.
			AudioClip clip = (AudioClip)RManager.GetAsset("AudioClips",name, typeof(AudioClip),this);
			if(clip)
			{
				callback(new UnityEngine.Object[]{clip});
			}
		}

		private void RemoveAllChildren(Transform parent){
			if (parent == null) {
				return;
			}
			for (int i=0;i<parent.childCount;i++){
				Destroy (parent.GetChild (i).gameObject);
			}
		}

		public bool BgmMute {
			get{return m_bgmMute;}
			set{
				m_bgmMute = value;
				AudioSource[] audios=m_bgmNode.GetComponentsInChildren<AudioSource>();
				for (int i=0;i<audios.Length;i++){
					audios[i].mute=m_bgmMute;
				}
				PlayerPrefs.SetInt(KEY_MULT_BGM,m_bgmMute?1:0);
			}
		}
		public bool EffectMute {
			get{return m_effectMute;}
			set{
				m_effectMute = value;
				AudioSource[] audios=m_effectNode.GetComponentsInChildren<AudioSource>();
				for (int i=0;i<audios.Length;i++){
					audios[i].mute=m_effectMute;
				}
				PlayerPrefs.SetInt(KEY_MULT_EFFECT,m_effectMute?1:0);
			}
		}

		private AudioSource CreateAudioSource(AudioClip audio){
			AudioSource source = null;
			GameObject newSource = new GameObject ();
			if(newSource){
				source = newSource.AddComponent<AudioSource> ();
				source.Stop ();
				source.clip = audio;
				// Naming the object after the clip is what lets GetAudio and PlayBGMSource match
				// it by name later.
				newSource.name = audio.name;
			}
			return source;
		}

		private void PlayBGMSource(params UnityEngine.Object[] objs){
			if (objs.Length == 0 || objs[0]==null) {
				return;
			}

			// The first child is taken as the current music; if its name equals the requested
			// object's name, it keeps playing untouched.
			if (m_bgmNode.childCount>0) {
				Transform first=m_bgmNode.GetChild(0);
				if(first){
					if(first.name==objs[0].name){
						return;
					}
					StopBGM();
				}
			}

			UnityEngine.Object obj = objs [0];
			AudioSource source = null;
			if (obj is AudioClip) {
				AudioClip clip=obj as AudioClip;
				source = CreateAudioSource (clip);
				source.transform.SetParent (m_bgmNode);
			} else if (obj is AudioSource) {
				source=obj as AudioSource;
			}

			if (source) {
				source.loop=true;
				if(m_bgmGroup){
					source.outputAudioMixerGroup=m_bgmGroup;
				}
				source.mute=m_bgmMute;
				source.Play ();
			}
		}

		private void PlayEffectSource(params UnityEngine.Object[] objs){
			if (objs.Length == 0 || objs[0]==null) {
				return;
			}

			UnityEngine.Object obj = objs [0];
			AudioSource source = null;
			if (obj is AudioClip) {
				AudioClip clip=obj as AudioClip;
				source = CreateAudioSource (clip);
				source.transform.SetParent (m_effectNode);
				m_audios.Add(source);
			} else if (obj is AudioSource) {
				source=obj as AudioSource;
			}
				
			if (source) {
				source.loop=false;
				if(m_effectGroup){
					source.outputAudioMixerGroup=m_effectGroup;
				}
				source.mute=m_effectMute;
				source.Play ();
			}
		}

		public void PlayBGM(string name){
			// While muted, no source is created at all, so unmuting later does not start this
			// music.
			if (BgmMute) {
				return;
			}

			GetAudio(name, false, PlayBGMSource);
		}

		public void PlayEffect(string name,int group=0){
			if (EffectMute) {
				return;
			}
			GetAudio(name, true, PlayEffectSource);
		}

		public void PlayBGMFromRes(string name){
			// Ensures setup even if Awake has not run yet; the clip comes from Resources under
			// AudioClips rather than ResourceManager, and no mute check is made beyond
			// source.mute.
			bool a=Init;
			AudioClip clip=Resources.Load<AudioClip>(Path.Combine("AudioClips",name));
			if(clip){
				PlayBGMSource(clip);
			}
		}

		public void StopBGM(){
			RemoveAllChildren (m_bgmNode);
		}

		public void StopAllEffects(){
		}

		public void UpdateMuteState() {
			m_bgmMute=PlayerPrefs.GetInt (KEY_MULT_BGM, 0)==1;
			m_effectMute=PlayerPrefs.GetInt (KEY_MULT_EFFECT, 0)==1;
		}

		private void ResetPool() {
			HashSet<string> users=new HashSet<string>();
			// Walks backward so RemoveAt does not shift unvisited entries. Per clip name the
			// highest-index source is kept, and so is any playing one: for "hit" sources idle,
			// playing, idle at 0, 1, 2, index 2 is kept, 1 is kept while playing, and 0 is
			// destroyed.
			for(int i=m_audios.Count-1;i>=0;i--) {
				AudioSource ass=m_audios[i];
				if(ass==null) {
					m_audios.RemoveAt(i);
					continue;
				}
				
				if(users.Contains(ass.clip.name) && !ass.isPlaying) {
					GameObject.Destroy(ass.gameObject);
					m_audios.RemoveAt(i);
				}
				else {
					users.Add(ass.clip.name);
				}
			}
		}

		void Update() {
			m_checkTimer+=Time.deltaTime;
			if(m_checkTimer>=m_checkInterval) {
				ResetPool();
				m_checkTimer=0f;
			}
		}

		protected void OnDestroy(){
			RManager.ReturnAllByRequester(this,true,true);
		}
	}
}
