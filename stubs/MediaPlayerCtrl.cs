// Stand-in for the video player plug-in (a renderer): no video is decoded. It keeps the loaded
// name, whether it plays, and the position.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public bool m_bAutoPlay;
    public string loadedName;
    public bool isPlaying;
    public int positionMs;

    public void Load(string name)
    {
        loadedName = name;
        positionMs = 0;
        isPlaying = m_bAutoPlay;
    }

    public void Play()
    {
        isPlaying = true;
    }

    public void Pause()
    {
        isPlaying = false;
    }

    public void SeekTo(int ms)
    {
        positionMs = ms;
    }
}
