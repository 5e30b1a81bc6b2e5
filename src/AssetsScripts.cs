// The namespace of the Assets/Scripts folder, which GameflowController.cs imports.
namespace Assets.Scripts
{
}
