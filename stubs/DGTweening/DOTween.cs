// Stand-in for DOTween's DG.Tweening (not the SDK): the game imports the namespace but calls nothing
// in it, so it holds one empty type.
namespace DG.Tweening
{
    internal static class DOTweenPlaceholder { }
}
