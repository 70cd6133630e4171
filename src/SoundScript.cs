using UnityEngine;

// The game's sound sources (on _MainData), each a child object holding an AudioSource. Sounds
// play only while sound is on, music only while music is on.
public class SoundScript : MonoBehaviour
{
	public static AudioSource MenuMusic;
	public static AudioSource RaceMusic;
	public static AudioSource Nitro1;
	public static AudioSource Nitro2;
	public static AudioSource Button;
	public static AudioSource Buy;
	public static AudioSource GO;

	void Awake()
	{
		MenuMusic = Source("MenuMusic", true);
		RaceMusic = Source("RaceMusic", true);
		Nitro1 = Source("Nitro1", false);
		Nitro2 = Source("Nitro2", false);
		Button = Source("Button", false);
		Buy = Source("Buy", false);
		GO = Source("GO", false);
	}

	AudioSource Source(string name, bool is_loop)
	{
		GameObject child = new GameObject(name);
		child.transform.SetParent(transform);
		AudioSource src = child.AddComponent<AudioSource>();
		src.playOnAwake = false;
		src.loop = is_loop;
		return src;
	}

	public static void PlaySound(AudioSource sound)
	{
		if (Main.isSound && sound != null) sound.Play();
	}

	public static void PlayMusic(AudioSource music, bool is_menu)
	{
		if (!Main.isMusic || music == null) return;
		AudioSource other = is_menu ? RaceMusic : MenuMusic;
		if (other != null && other != music) other.Stop();
		music.Play();
	}
}
