// Stand-in for DarkTonic's MasterAudio: an empty placeholder, so `using DarkTonic.MasterAudio;` compiles (src calls nothing in it).
namespace DarkTonic.MasterAudio
{
    public class MasterAudio
    {
    }
}
