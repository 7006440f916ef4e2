namespace LanviRa.Utils
{
}
