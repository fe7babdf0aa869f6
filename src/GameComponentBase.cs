/*
 * Base for scene components that show and hide by toggling the Renderer on the object and its
 * direct children, with IsShow tracking the state.
 */
using ru.galnenex.logic;
using UnityEngine;
using ru.galnenex.logic.tutorial;

public abstract class GameComponentBase : MonoBehaviour, IGameComponent
{
    public virtual event DLogicEvent OnResult;

    public virtual bool IsShow { get; set; }

    public virtual void Show(params object[] args)
    {
        SetRenderer(true);
        IsShow = true;
    }

    public virtual void Hide(params object[] args)
    {
        IsShow = false;
        SetRenderer(false);
    }

    private void SetRenderer(bool enable)
    {
        // A missing Renderer makes the access throw, and the exception is swallowed so objects
        // without one are skipped.
        try
        {
            transform.GetComponent<Renderer>().enabled = enable;
        }
        catch { }
        // Only direct children are toggled; grandchildren keep their renderers unchanged.
        for (int i = 0; i < transform.childCount; i++)
        {
            try
            {
                transform.GetChild(i).GetComponent<Renderer>().enabled = enable;
            }
            catch { }
        }
    }

    public virtual void Do(params object[] args)
    {

    }
}
