/*
 * Plays the search-for-opponent animation: Run shows the object, hides the avatar and starts the
 * sound, and Stop reverses all three.
 */
using UnityEngine;
using UnityEngine.UI;

public class SearchOppAnimator : MonoBehaviour
{
    public RectTransform[] Sprites;
    public float Speed = 1700;
    public Image Avatar;
    public AudioSource Audio;

    private RectTransform spriteTransform;
    private Vector2 maskSize;
    private bool isRun;
    void Start () {
        // The mask size is read once, in Start.
        maskSize = GetComponent<RectTransform>().rect.size;
        spriteTransform = Sprites[0];
    }

    public void Run()
    {
        gameObject.SetActive(true);
        Avatar.enabled = false;
        isRun = true;
        if(!Audio.isPlaying)
            Audio.Play();
    }

    public void Stop()
    {
        if(Audio.isPlaying)
            Audio.Stop();

        isRun = false;
        Avatar.enabled = true;
        gameObject.SetActive(false);
        
    }

    // Update is called once per frame
    void Update()
    {
        if (isRun)
        {
            foreach (var sprite in Sprites)
            {
                // A sprite whose top has passed below the mask jumps up by the height of all the
                // sprites, which loops the strip; for example, three 200-unit sprites jump 600.
                if (sprite.offsetMax.y < -maskSize.y)
                {
                    sprite.position = new Vector3(sprite.position.x, sprite.position.y + sprite.rect.size.y * Sprites.Length, sprite.position.z);
                }

                // Speed is in units per second, 1700 by default.
                sprite.position = new Vector3(sprite.position.x, sprite.position.y - Time.deltaTime * Speed, sprite.position.z);
            }
        }
    }
}
