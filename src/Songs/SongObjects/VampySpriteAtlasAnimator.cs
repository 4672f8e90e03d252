using UnityEngine;

// Plays a vampy's flip-book from its atlas (the note's own, or the dark one once it failed), in phase with the note's spawn time.
public class VampySpriteAtlasAnimator : MonoBehaviour {

    [SerializeField] private float framesPerSecond = 12f;

    private VampySpritesBody body;
    private SpriteRenderer spriteRenderer;
    private Sprite[] frames = new Sprite[0];
    private float time;

    // A null body keeps the one given before.
    public void Setup(int fluteIndex, VampySpritesBody body) {
        if (body != null) {
            this.body = body;
        }
        frames = this.body.Get(fluteIndex);
        showFrame();
    }

    public void SetupFail(int fluteIndex, VampySpritesBody body) {
        if (body != null) {
            this.body = body;
        }
        frames = this.body.GetFail(fluteIndex);
        showFrame();
    }

    public void SetTime(float timeSinceSpawn) {
        time = timeSinceSpawn;
        showFrame();
    }

    void Update() {
        time += Time.deltaTime;
        showFrame();
    }

    private void showFrame() {
        if (frames.Length > 0) {
            if (spriteRenderer == null) {
                spriteRenderer = GetComponent<SpriteRenderer>();
            }
            int frame = (int)System.Math.Floor(time * framesPerSecond) % frames.Length;
            spriteRenderer.sprite = frames[frame < 0 ? frame + frames.Length : frame];
        }
    }
}
