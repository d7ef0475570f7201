// Stand-in for GAF's GAFMovieClip: records the current sequence, frame, whether it plays, and colour/offset; nothing is drawn.
using UnityEngine;

namespace GAF.Core
{
    public class GAFMovieClip : MonoBehaviour
    {
        public string currentSequence = "";
        public uint currentFrame = 1;
        /// <summary>
        /// This is only a flag: currentFrame never advances, unlike GAF, which steps frames while
        /// playing.
        /// </summary>
        public bool playing;
        public Color color = Color.white;
        public Vector4 offset = Vector4.zero;

        public void setSequence(string sequenceName, bool playImmediately)
        {
            currentSequence = sequenceName;
            currentFrame = 1;
            playing = playImmediately;
        }

        public void gotoAndPlay(uint frameNumber)
        {
            currentFrame = frameNumber;
            playing = true;
        }

        public void gotoAndStop(uint frameNumber)
        {
            currentFrame = frameNumber;
            playing = false;
        }

        public void setColorAndOffset(Color color, Vector4 offset)
        {
            this.color = color;
            this.offset = offset;
        }
    }
}
