// Mob and PastryPile say `using AnimationControl;` but use nothing from it: the namespace only has
// to exist.
namespace AnimationControl
{
}
