// Stand-in for tk2d's tk2dCameraResolutionOverride: how a tk2dCamera scales for a screen.
[System.Serializable]
public class tk2dCameraResolutionOverride
{
    public enum MatchByType { Wildcard }
    public enum AutoScaleMode { None }
    public enum FitMode { Center }

    public MatchByType matchBy = MatchByType.Wildcard;
    public AutoScaleMode autoScaleMode = AutoScaleMode.None;
    public FitMode fitMode = FitMode.Center;
    public float scale = 1f;
}
