// Stand-in for Android Native's GooglePlayManager: in-memory leaderboards (best score per player) and unlocked achievements.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GPBoardTimeSpan { ALL_TIME }

public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult
{
    public GooglePlayResult(bool succeeded, string message) { IsSucceeded = succeeded; Message = message; }
    public bool IsSucceeded { get; private set; }
    public string Message { get; private set; }
}

public class GPScore
{
    public string PlayerId { get; set; }
    public long LongScore { get; set; }
    public int Rank { get; set; }
    public GPBoardTimeSpan TimeSpan { get; set; }
    public GPCollectionType Collection { get; set; }
}

public class GPLeaderBoard
{
    public GPLeaderBoard(string id) { Id = id; }
    public string Id { get; private set; }
    internal Dictionary<string, long> best = new Dictionary<string, long>();
    internal List<GPScore> loaded = new List<GPScore>();

    // The scores fetched by the last LoadTopScores for this span and collection, best first.
    public List<GPScore> GetScoresList(GPBoardTimeSpan span, GPCollectionType collection)
    {
        return loaded.Where(s => s.TimeSpan == span && s.Collection == collection).ToList();
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    /// <summary>
    /// Every submitted score is stored under this one id, so a board holds at most one entry,
    /// unlike the real service with other players' scores.
    /// </summary>
    public const string LocalPlayerId = "player";
    public static event Action<GooglePlayResult> ActionScoresListLoaded;

    Dictionary<string, GPLeaderBoard> boards = new Dictionary<string, GPLeaderBoard>();
    HashSet<string> achievements = new HashSet<string>();

    static bool SignedIn { get { return GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED; } }

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        GPLeaderBoard board;
        if (!boards.TryGetValue(leaderboardId, out board)) boards[leaderboardId] = board = new GPLeaderBoard(leaderboardId);
        return board;
    }

    // Kept only while signed in, like the real service.
    public void SubmitScore(string leaderboardId, long score)
    {
        if (!SignedIn) return;
        GPLeaderBoard board = GetLeaderBoard(leaderboardId);
        long old;
        if (!board.best.TryGetValue(LocalPlayerId, out old) || score > old) board.best[LocalPlayerId] = score;
    }

    public void UnlockAchievement(string achievementId)
    {
        if (SignedIn) achievements.Add(achievementId);
    }

    public bool IsAchievementUnlocked(string achievementId)
    {
        return achievements.Contains(achievementId);
    }

    public void LoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        StartCoroutine(CoLoadTopScores(leaderboardId, span, collection, maxResults));
    }

    IEnumerator CoLoadTopScores(string leaderboardId, GPBoardTimeSpan span, GPCollectionType collection, int maxResults)
    {
        yield return null;
        GooglePlayResult result;
        if (!SignedIn)
        {
            result = new GooglePlayResult(false, "Not signed in");
        }
        else
        {
            GPLeaderBoard board = GetLeaderBoard(leaderboardId);
            board.loaded.RemoveAll(s => s.TimeSpan == span && s.Collection == collection);
            int rank = 0;
            // With only the local entry, the list holds at most one score, ranked 1, and a
            // maxResults below 1 loads nothing.
            foreach (KeyValuePair<string, long> e in board.best.OrderByDescending(e => e.Value).Take(maxResults))
                board.loaded.Add(new GPScore { PlayerId = e.Key, LongScore = e.Value, Rank = ++rank, TimeSpan = span, Collection = collection });
            result = new GooglePlayResult(true, "Success");
        }
        if (ActionScoresListLoaded != null) ActionScoresListLoaded(result);
    }
}
