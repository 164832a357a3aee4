/*
 * Keeps a dance sequence player's time in step with a media player. Each LateUpdate adds the
 * change in media time since the last frame to the dance time, and may wrap the result back into
 * the sequence's repeat range. The dance time is the media time less the current item's dance
 * start, and it is sorted into None, Intro, Content or Outro. A change of section resyncs the
 * time, switches which side animates, sets the matching Animator booleans and raises
 * SectionChanged. Each time the automaton leaves a state, its Random parameter is re-rolled from a
 * variation count that depends on the section and on the Dress parameter.
 */
using System;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// メディアプレイヤーの再生時刻に、ダンスシーケンスの再生時刻を同期させる。
    /// </summary>
    [RequireComponent(typeof(DornetroDanceSequencePlayer))]
    public class DanceOnMediaSynchronizer : MonoBehaviour
    {
        public bool Logging;
        public UniversalMediaPlayer MediaPlayer;
        DornetroDanceSequencePlayer DornetroDanceSequencePlayer;

        /// <summary>
        /// Media time seen on the previous LateUpdate or track change; the difference to the current
        /// media time is how far the dance advances.
        /// </summary>
        float sourceTime;

        /// <summary>
        /// These variation counts bound the automaton's Random parameter. Standby applies to None
        /// and Outro, Prepare applies to Intro, and Dress applies whenever the Dress parameter is
        /// true. Content uses 0.
        /// </summary>
        public int StandbyVariations = 5;
        public int PrepareVariations = 3;
        public int DressVariations = 2;
        /// <summary>
        /// When this is false, NeedsLayover is false, so the dance time runs past RepeatEnd without
        /// wrapping.
        /// </summary>
        public bool DanceEndLayoverEnabled = true;

        public event Action SectionChanged;

        public enum MediaTrackSection
        {
            None, // 無垢
            Intro, // 序奏
            Content, // 本編
            Outro, // 尾声
        }

        /// <summary>
        /// LateUpdate sets this from the media state and from the dance time after that frame's
        /// advance.
        /// </summary>
        public MediaTrackSection Section { get; protected set; }

        /// <summary>
        /// Media time at which dance time zero begins, taken from the current item's dance setting;
        /// 0 when there is no media player or no item open.
        /// </summary>
        public float TimeOffset
        {
            get
            {
                // result keeps 0 unless the nested callbacks run and copy the item's dance setting
                // Start.
                var result = 0f;

                MediaPlayer._(i => i.CurrentItem._(c => result = c.CurrentDanceSetting.Start));

                return result;
            }
        }

        public void Start()
        {
            DornetroDanceSequencePlayer = GetComponent<DornetroDanceSequencePlayer>();

            DornetroDanceSequencePlayer._(i =>
            {
                // Speed is set to 0, while LateUpdate and CaptionChanged write Time directly from
                // the media clock.
                i.Speed = 0;

                i.StopAutomatonWhenSequenceStarts
                    = false;
                // Hooking state leaves means every leave re-rolls Random. OnDestroy removes this
                // handler together with the media events.
                i.DornetroAutomaton.StateLeaving
                    += AutomatonStateLeaving;
            });

            MediaPlayer._(i =>
            {
                i.CaptionChanged += CaptionChanged;
                i.StateChanged += StateChanged;
            });
        }

        void OnDestroy()
        {
            DornetroDanceSequencePlayer._(i =>
            {
                i.DornetroAutomaton.StateLeaving
                    -= AutomatonStateLeaving;
            });
            MediaPlayer._(i =>
            {
                i.CaptionChanged -= CaptionChanged;
                i.StateChanged -= StateChanged;
            });
        }

        public int Variations
        {
            get
            {
                // Animator に dress パラメータがセットされている場合は衣装替え
                var dress = DornetroDanceSequencePlayer
                    .DornetroAutomaton.Automaton.GetBooleanParameter("Dress")
                    ._(i => i.BooleanValue, false);

                // The Dress parameter takes priority over the section.
                if (dress)
                {
                    return DressVariations;
                }

                switch (Section)
                {
                    case MediaTrackSection.None:
                    case MediaTrackSection.Outro:
                        return StandbyVariations;

                    case MediaTrackSection.Intro:
                        return PrepareVariations;

                    // Content gives 0, and Random.Range(0, 0) returns 0, so Random is set to 0
                    // during the dance.
                    default:
                        return 0;
                }
                
            }
        }

        void AutomatonStateLeaving(DornetroAutomaton automaton)
        {
            // The section in effect when the state is left decides the range. For example, in
            // Intro with PrepareVariations 3, the next Random is 0, 1 or 2.
            var variations = Variations;

            if (Logging)
            {
                Debug.Log("DanceOnMediaSynchronizer.AutomatonStateLeaving: variations = " + variations);
            }            

            // Animator のランダムパラメータを更新
            RefreshRandomParameter(0, variations);
        }

        bool IsInContentSection(float danceTime)
        {
            return SectionFromDanceTime(danceTime) == MediaTrackSection.Content;
        }

        /// <summary>
        /// The checks run in this order. No sequence gives None. A dance time at or below 0 gives
        /// Intro, so time 0 itself is still Intro. A time above the sequence Duration gives Outro.
        /// Anything else is Content. With Duration 60, times 0, 30, 60 and 60.5 give Intro,
        /// Content, Content and Outro.
        /// </summary>
        MediaTrackSection SectionFromDanceTime(float danceTime)
        {
            if (DornetroDanceSequencePlayer.Sequence == null)
            {
                return MediaTrackSection.None;
            }

            if (danceTime <= 0)
            {
                return MediaTrackSection.Intro;
            }
            
            if (danceTime > DornetroDanceSequencePlayer.Sequence.Duration)
            {
                return MediaTrackSection.Outro;
            }
            
            return MediaTrackSection.Content;
        }

        /// <summary>
        /// On a caption change the dance time jumps to the mapped media time and sourceTime is
        /// reset. The next LateUpdate then measures elapsed time from this point and does not add
        /// the jump a second time.
        /// </summary>
        void CaptionChanged()
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                sourceTime = MediaPlayer._(i => i.Time, 0f);

                destination.Time = MediaTimeToDanceTime(sourceTime);
            });
        }

        void StateChanged()
        {
        }

        /// <summary>
        /// This runs after LateUpdate has stored the new Section. It first replaces the accumulated
        /// dance time with the mapped media time. In Content it marks the sequence player alive,
        /// sets the automaton not alive and the document's local time scale to 0, and continues the
        /// sequence. Outside Content those three settings are reversed. SectionChanged listeners
        /// run last, after the Animator booleans are set.
        /// </summary>
        void OnSectionChanged()
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                MediaPlayer._(source =>
                {
                    source.CurrentPlayer._(sourcePlayer =>
                    {
                        destination.Time = MediaTimeToDanceTime(sourcePlayer.Time);
                    });

                    var alive = Section == MediaTrackSection.Content;

                    destination.Alive = alive;

                    destination.DornetroAutomaton.SetAlive(!alive);
                    destination.DornetroDocument.SetLocalTimeScale(alive ? 0 : 1);

                    if (Section == MediaTrackSection.Content)
                    {
                        destination.ContinueSequence();
                    }

                    SetSectionParameter();

                    if (Logging)
                    {
                        Debug.LogFormat("DanceOnMediaSynchronizer.SectionChanged {0}, source.State = {1}, in content = {2}",
                            Section, source.State, alive);
                    }
                });
            });

            SectionChanged._(i =>
            {
                i.Invoke();
            });
        }

        /// <summary>
        /// UnityEngine.Random.Range with ints excludes maxValue, so (0, 5) yields 0 to 4. The
        /// result is stored as a float parameter.
        /// </summary>
        void RefreshRandomParameter(int minValue, int maxValue)
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                var automaton = destination.DornetroAutomaton;

                automaton.Automaton.Set("Random", (float)UnityEngine.Random.Range(minValue, maxValue));
            });

        }

        /// <summary>
        /// All three section booleans are cleared before the current one is set, so after a change
        /// from Intro to Content only Content is true.
        /// </summary>
        void SetSectionParameter()
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                var automaton = destination.DornetroAutomaton;

                automaton.ResetAutomatonBooleanParameter(MediaTrackSection.Intro.ToString());
                automaton.ResetAutomatonBooleanParameter(MediaTrackSection.Content.ToString());
                automaton.ResetAutomatonBooleanParameter(MediaTrackSection.Outro.ToString());
                automaton.SetAutomatonBooleanParameter(Section.ToString());
            });

        }

        /// <summary>
        /// This is checked against the player's current Time, which inside UpdateInternal is still
        /// the time before the new elapsed time is added. The layover also requires the media to be
        /// short of the dance setting End.
        /// </summary>
        bool NeedsLayover
        {
            get
            {
                return DornetroDanceSequencePlayer._(destination =>
                {
                    return destination.Sequence._(sequence =>
                        // 区間リピート設定がある場合
                        // かつダンス終了直前
                        // そしてビデオ側の再生がアウトロに到達していない
                        // のなら Sequence 内時刻が巻き戻ることを示す
                        DanceEndLayoverEnabled
                            && destination.Time >= sequence.RepeatStart
                            && !MediaReachesMediaOutroSection
                        , false);
                }, false);
            }
        }

        /// <summary>
        /// Compares the media time with the current item's dance setting End. Once End is reached,
        /// wrapping stops and the dance runs on past RepeatEnd toward Outro.
        /// </summary>
        bool MediaReachesMediaOutroSection
        {
            get
            {
                // もしソース側の時刻がアウトロを判定する時刻を超えているなら真
                return MediaPlayer._(
                    p => p.CurrentItem._(
                        i => p.Time >= i.CurrentDanceSetting.End, false), false);
            }
        }

        /// <summary>
        /// For example, with a dance setting Start of 12.5, media time 20 maps to dance time 7.5,
        /// and media time 5 maps to -7.5, which is Intro.
        /// </summary>
        float MediaTimeToDanceTime(float mediaTime)
        {
            return mediaTime - TimeOffset;
        }

        /// <summary>
        /// Elapsed time is the signed difference in media time, so seeking the media backwards
        /// moves the dance back by the same amount. Section is worked out after UpdateInternal, so
        /// it reflects any wrap done this frame. A closed media player counts as Outro.
        /// </summary>
        void LateUpdate()
        {
            var elapsed = 0f;
            DornetroDanceSequencePlayer._(destination => {
                MediaPlayer._(source =>
                {
                    source.CurrentPlayer._(sourcePlayer =>
                    {
                        // ソース側の経過時間を求め、ダンス側の時刻を進める
                        var time = sourcePlayer.Time;

                        elapsed = time - sourceTime;

                        sourceTime = time;

                        UpdateInternal(elapsed);

                        // セクションに変化があったなら通知
                        var previousSection = Section;

                        Section = source.State == MediaPlayerState.Close
                            ? MediaTrackSection.Outro
                            : SectionFromDanceTime(destination.Time);

                        if (previousSection != Section)
                        {
                            OnSectionChanged();
                        }
                    });
                });
            });
        }

        void LogLayover(float time)
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                Debug.LogFormat("needs layover: {0}, d time: {1}, s time {2}, layover section: [{3}, {4}], time offset: {5}, source duration: {6}, d section: {7}, dance setting: [{8}, {9}]",
                                NeedsLayover, time, MediaPlayer._(p => p.Time, 0), destination.Sequence._(s=>s.RepeatStart, 0), destination.Sequence._(s => s.RepeatEnd, 0), TimeOffset, MediaPlayer._(p => p.CurrentItem._(c => c.Duration, 0), 0), Section,
                                MediaPlayer._(p => p.CurrentItem._(c => c.CurrentDanceSetting.Start, 0), 0),
                                MediaPlayer._(p => p.CurrentItem._(c => c.CurrentDanceSetting.End, 0), 0));
            });
        }

        /// <summary>
        /// This method is public, so a caller can advance the dance by any elapsed time outside
        /// LateUpdate. It leaves sourceTime and Section unchanged.
        /// </summary>
        public void UpdateInternal(float elapsedTime)
        {
            DornetroDanceSequencePlayer._(destination =>
            {
                // 時刻の増分は、与えられている経過時間を原則とする
                var time = destination.Time + elapsedTime;

                if (Logging)
                {
                    LogLayover(time);
                }

                if (NeedsLayover)
                {
                    // 区間リピート設定を参照し
                    // 再生時間を補正する
                    destination.Sequence._(sequence =>
                    {
                        // Wrap example with RepeatStart 40 and RepeatEnd 50: a candidate time of
                        // 52 gives extra 2 and a new time of 42, and a time of 73 gives extra 23,
                        // 23 % 10 = 3 and a new time of 43. Times before RepeatEnd are kept as
                        // they are.
                        var extra = time - sequence.RepeatEnd;

                        if (extra >= 0)
                        {
                            var cycle = sequence.RepeatEnd - sequence.RepeatStart;

                            time = sequence.RepeatStart + extra % cycle;
                        }
                    });
                }

                destination.Time = time;
            });
        }
    }
}
