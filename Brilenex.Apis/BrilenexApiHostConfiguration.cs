namespace Brilenex.Apis
{
}
