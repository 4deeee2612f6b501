// Stand-in for the Facebook SDK for Unity: the code imports the namespace and uses nothing of it.
namespace Facebook.Unity
{
}
