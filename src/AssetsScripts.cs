namespace Assets.Scripts
{
}
