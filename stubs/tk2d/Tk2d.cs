// Stand-in for the 2D Toolkit package: sprites, the sprite animator playing clips from a library
// the host gives, the text mesh, the camera and the camera anchor.
using System;
using System.Linq;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip
{
    public enum WrapMode { Loop, Once }
    public string name = "";
    public int id;
    public int frameCount = 1;
    public float fps = 10;
    public WrapMode wrapMode;
    public override string ToString() { return name; }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    /// <summary>The clips the host gives, and the id of the default clip.</summary>
    public tk2dSpriteAnimationClip[] Library = new tk2dSpriteAnimationClip[0];
    public int DefaultClipId;
    [NonSerialized] public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
    [NonSerialized] tk2dSpriteAnimationClip currentClip;
    [NonSerialized] float clipTime, clipFps;
    [NonSerialized] bool playing, paused;

    public tk2dSpriteAnimationClip CurrentClip { get { return currentClip; } }
    public tk2dSpriteAnimationClip DefaultClip { get { return GetClipById(DefaultClipId); } }
    public float ClipFps { get { return clipFps; } set { clipFps = value; } }
    public bool Playing { get { return playing && !paused; } }
    public tk2dBaseSprite Sprite { get { return GetComponent<tk2dBaseSprite>(); } }

    public tk2dSpriteAnimationClip GetClipByName(string clipName) { return Library.FirstOrDefault(c => c != null && c.name == clipName); }
    public tk2dSpriteAnimationClip GetClipById(int clipId) { return Library.FirstOrDefault(c => c != null && c.id == clipId); }
    public bool IsPlaying(tk2dSpriteAnimationClip clip) { return Playing && currentClip == clip; }

    public void Play()
    {
        if (paused && currentClip != null) paused = false;
        else Play(currentClip ?? DefaultClip);
    }
    public void Play(string clipName) { Play(GetClipByName(clipName)); }
    public void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null) return;
        currentClip = clip; clipTime = 0; clipFps = clip.fps; playing = true; paused = false;
    }
    public void Pause() { paused = true; }
    public void Stop() { playing = false; }

    /// <summary>
    /// Only Once clips advance and end here, and no sprite frame changes; 2D Toolkit sets the
    /// sprite for each frame.
    /// </summary>
    void Update()
    {
        if (!Playing || currentClip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Once) return;
        clipTime += Time.deltaTime;
        if (clipFps > 0 && clipTime * clipFps >= currentClip.frameCount)
        {
            playing = false;
            AnimationCompleted?.Invoke(this, currentClip);
        }
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    public Color color = Color.white;
    public Vector3 scale = Vector3.one;
    public bool FlipX;
    /// <summary>The size of the blank placeholder art at scale 1, in world units.</summary>
    public Vector3 placeholderSize = new Vector3(1, 1, 0);
}

public class tk2dSprite : tk2dBaseSprite { }
public class tk2dClippedSprite : tk2dBaseSprite { public Rect ClipRect = new Rect(0, 0, 1, 1); }
public class tk2dTiledSprite : tk2dBaseSprite { public Vector2 dimensions = new Vector2(17, 17); }

public class tk2dTextMesh : MonoBehaviour
{
    public string text = "";
    public Color color = Color.white;
    /// <summary>
    /// Does nothing here; in 2D Toolkit, Commit rebuilds the mesh after a change.
    /// </summary>
    public void Commit() { }
}

[Serializable]
public class tk2dCameraResolutionOverride { public string name = "Default"; }

public class tk2dCamera : MonoBehaviour
{
    public tk2dCameraResolutionOverride CurrentResolutionOverride = new tk2dCameraResolutionOverride();
    public float ZoomFactor = 1;
    /// <summary>The world size the camera shows at zoom 1.</summary>
    public Vector2 viewSize = new Vector2(6.4f, 11.36f);
    /// <summary>
    /// Worked from viewSize and ZoomFactor here; zoom 2 gives 3.2 by 5.68 around the position.
    /// </summary>
    public Rect ScreenExtents
    {
        get
        {
            var p = transform.position; var w = viewSize.x / ZoomFactor; var h = viewSize.y / ZoomFactor;
            return new Rect(p.x - w / 2, p.y - h / 2, w, h);
        }
    }
}

public class tk2dCameraAnchor : MonoBehaviour { public Vector2 AnchorOffsetPixels; }
