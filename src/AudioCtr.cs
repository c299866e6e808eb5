using UnityEngine;

public class AudioCtr : MonoBehaviour {
    public static AudioCtr instance;
    public AudioSource audioSource;
    public AudioClip coinBay, pDown, pDown2, eatRow, combo, upScore, bomb, rotate, youLose, ting, bonus;

    void Awake()
    {
        instance = this;
        if (audioSource == null)
            audioSource = GetComponent<AudioSource>();
    }
}
