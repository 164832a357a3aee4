/*
 * Generates dance sequences on a thread pool thread from a private Document that mirrors the
 * automaton's loaded model and animations. Model and animation load events fill that Document and
 * cancel any running generation first. Once both have arrived, they may start a new generation
 * through Generate. The work runs in ProcessGenerate, which stores a result or an exception in a
 * SequenceAwaiter. Update polls the stored awaiter on the main thread and hands it to EndGenerate,
 * which logs the sequence, optionally starts playback and raises SequenceGenerated. A non-null
 * awaiter field marks a generation in progress, so Generate runs one at a time.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// <see cref="DanceSequenceGenerator"/> とモデルのボーン情報を接続して
    /// <see cref="AnimationSequence"/> を生成するクラス。
    /// </summary>
    [RequireComponent(typeof(DornetroAutomaton))]
    [RequireComponent(typeof(DornetroDanceSequencePlayer))]
    public class DornetroDanceSequenceGenerator : MonoBehaviour
    {
        public Logger Logger;
        public bool Logging = true;
        public DanceSequenceGeneratorSetting DanceSequenceGeneratorSetting;
        AnimationPlayer player = new AnimationPlayer();

        public bool GenerateOnLoaded = true;

        private DornetroAutomaton DornetroAutomaton;
        private DornetroDanceSequencePlayer SequencePlayer;

        DanceSequenceGenerator generator;

        /// <summary>
        /// These flags are set when the first model document and the first animation set arrive.
        /// Neither is cleared, so later loads only replace the contents of Document.
        /// </summary>
        bool documentLoaded;
        bool animationLoaded;
        /// <summary>
        /// This is non-null while a generation started by Generate is running. Update clears it
        /// after EndGenerate, and a cancel also clears it.
        /// </summary>
        IMediaAwaiter<ResultSequence> awaiter;

        public bool PlayOnSequenceGenerated;

        public event Action<ResultSequence> SequenceGenerated;

        public Document Document { get; protected set; }

        /// <summary>
        /// This runs when Unity creates the component, before Awake. The generator stays bound to
        /// this player and this Document, so later loads change their contents rather than replace
        /// them.
        /// </summary>
        public DornetroDanceSequenceGenerator()
        {
            player.AnimationSampler = new AnimationSampler();
            player.MorphSampler = new MorphSampler();

            Document = Document.CreateEmpty();

            generator = new DanceSequenceGenerator(player, Document, new System.Random());
        }

        /// <summary>
        /// This runs on a pool thread, with the SequenceAwaiter passed as state. Any exception from
        /// Generate is caught and returned in the result instead of escaping on that thread.
        /// </summary>
        void ProcessGenerate(object state)
        {
            var awaiter = state as SequenceAwaiter;
            var stopWatch = new System.Diagnostics.Stopwatch();

            try
            {
                stopWatch.Start();
                var result = generator.Generate(
                            name: "Random"
                            // 処理中の {awaiter.Cancel()} によるキャンセル処理対応用の引数
                            // ラムダ式の引数内で評価され実行される想定
                            // 実装は引数の中身を使って {SequenceAwaiter.IsCanceled} プロパティの値を制御する
                            // {IMediaAwaiter.Cancel()} は非同期処理の完了を待機しないので、
                            // 実行されなくするがためだけに {awaiter.isCompleted} を {true} にしてはならない
                            , awaiter: awaiter
                            );
                stopWatch.Stop();

                awaiter.result = new ResultSequence { Sequence = result, ComputationTime = stopWatch.Elapsed };
            }
            catch (Exception e)
            {
                stopWatch.Stop();

                awaiter.result = new ResultSequence { Exception = e, ComputationTime = stopWatch.Elapsed };
            }
            // The flag is set after result, because Update on the main thread reads the result as
            // soon as the awaiter reports completion.
            awaiter.isCompleted = true; // かならず最後に記述する
        }

        public void EndGenerate(IMediaAwaiter<ResultSequence> awaiter)
        {
            // Sequence and Exception are checked separately. A failed run has only Exception set,
            // and a null sequence with no exception logs nothing.
            var result = awaiter.GetResult();
            var sequence = result.Sequence;
            if (sequence != null)
            {
                // Logs the duration, the node count, the computation seconds and each note in
                // order as [MoveContext]Name.
                LogFormat("{0} [sec], {1} nodes, (computation {2} [sec]): {3}",
                    sequence.Duration, sequence.Notes.Count, result.ComputationTime.TotalSeconds,
                    sequence.Notes.Aggregate(new StringBuilder(), (a, i) => { a.AppendFormat("[{0}]{1}→ ", i.MoveContext, i.Name); return a; }));

                if (PlayOnSequenceGenerated)
                {
                    // アタッチ直後の再生は前のメディアから数フレームの状態で上書きされるので時刻は無条件ゼロとしておく
                    SequencePlayer.StartSequence(sequence, Document, 0f);
                }

                SequenceGenerated._(i => i.Invoke(result));
            }

            if (result.Exception != null)
            {
                LogException(result.Exception);
            }
        }

        void StopPlayer()
        {
        }

        /// <summary>
        /// Unlike BeginGenerate, this logs why nothing started, and it stores the awaiter so that
        /// Update will finish it.
        /// </summary>
        public void Generate()
        {
            if (documentLoaded && animationLoaded)
            {
                if (awaiter == null)
                {
                    StopPlayer();
                    awaiter = BeginGenerate();
                }
                else
                {
                    Log("Generator is busy.");
                }
            }
            else
            {
                Log("Not ready");
            }
        }
        /// <summary>
        /// Polling here keeps EndGenerate, playback and SequenceGenerated listeners on the main
        /// thread.
        /// </summary>
        void Update()
        {
            if (awaiter != null && awaiter.IsCompleted)
            {
                EndGenerate(awaiter);
                awaiter = null;
            }
        }

        public bool CanGenerate
        {
            get
            {
                if (!documentLoaded || !animationLoaded)
                {
                    return false;
                }

                if (awaiter != null)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// The duration is written into the setting and all settings are reapplied before starting,
        /// so the new duration stays in force for later runs too.
        /// </summary>
        public IMediaAwaiter<ResultSequence> BeginGenerate(float targetDuration)
        {
            if (!CanGenerate)
            {
                return null;
            }

            DanceSequenceGeneratorSetting.TargetDuration = targetDuration;

            ApplySettings();
            
            return BeginGenerate();
        }

        /// <summary>
        /// The returned awaiter is not stored in the awaiter field. Update does not poll it, and
        /// CanGenerate stays true, so a caller must wait for it and pass it to EndGenerate.
        /// </summary>
        public IMediaAwaiter<ResultSequence> BeginGenerate()
        {
            if (!CanGenerate)
            {
                return null;
            }

            // 振り付け生成を開始する
            var awaiter = new SequenceAwaiter();
            ThreadPool.QueueUserWorkItem(ProcessGenerate, awaiter);

            return awaiter;
        }

        void Awake()
        {
            // Settings are applied before the load handlers are attached, so they are in place
            // before any load can start a generation.
            ApplySettings();

            DornetroAutomaton = GetComponent<DornetroAutomaton>();
            SequencePlayer = GetComponent<DornetroDanceSequencePlayer>();

            DornetroAutomaton.DornetroDocument.DocumentUpdated += OnModelDocumentUpdated;
            DornetroAutomaton.AnimationLoaded += OnAnimationLoaded;
        }

        /// <summary>
        /// <see cref="DanceSequenceGeneratorSetting"/> に定義された設定を、
        /// <see cref="DanceSequenceGenerator"/> に適用する。
        /// </summary>
        public void ApplySettings()
        {
            DanceSequenceGeneratorSetting.ApplyTo(generator);
        }

        void OnDestroy()
        {
            DornetroAutomaton.DornetroDocument.DocumentUpdated -= OnModelDocumentUpdated;
            DornetroAutomaton.AnimationLoaded -= OnAnimationLoaded;

            // The field is cleared, so Update never hands the cancelled awaiter to EndGenerate.
            if (awaiter != null)
            {
                awaiter.Cancel();
                awaiter = null;
            }
        }

        void OnChanged()
        {
            if (GenerateOnLoaded)
            {
                Generate();
            }
        }
        void OnModelDocumentUpdated()
        {
            Log("Model document loaded");

            // documentLoaded is set even when no model is found below, so readiness checks treat
            // the document as loaded either way.
            documentLoaded = true;

            // The worker reads Document while it generates, so a running generation is cancelled
            // before Document changes; OnChanged below may start a new one.
            if (awaiter != null)
            {
                awaiter.Cancel();
                awaiter = null;
            }
            // Document ends up with exactly one model. An empty model is added before the source
            // is looked up, and it stays empty if no source is found.
            Document.Models.Clear();

            // to Model
            var destination = Model.CreateEmpty();
            Document.Models.Add(destination);

            // from IntegratedModel
            var source = DornetroAutomaton.DornetroDocument.IntegratedModelDocument.Models.FirstOrDefault();
            if (source == null)
            {
                Log("Model not found.");
                return;
            }
            destination.Copy(Document, source);
            // The bone list is rebuilt from Clone of each source bone, and ValidateBones then runs
            // on the new list.
            destination.Bones = source.Bones.Select(i => i.Clone()).ToList();
            destination.ValidateBones();

            // ボーン、シーン要素のハシゴを接続しておかないとIK処理で参照時null例外を吐く
            player.Model = destination;

            // documentLoaded is already true here, so this check waits only on the animations.
            if (documentLoaded && animationLoaded)
            {
                OnChanged();
            }
        }

        private void OnAnimationLoaded(DornetroAutomaton dornetroAutomaton)
        {
            Log(dornetroAutomaton.LoadedAnimations.Aggregate(new StringBuilder("Animation Loaded: "), (a, i) => { a.AppendFormat("{0}, ", i.Name); return a; }));

            animationLoaded = true;

            // As for the model, a running generation is cancelled before Document changes.
            if (awaiter != null)
            {
                awaiter.Cancel();
                awaiter = null;
            }
            // The animation list is replaced as a whole with the automaton's loaded list.
            Document.Animations.Clear();
            Document.Animations.AddRange(dornetroAutomaton.LoadedAnimations);

            if (documentLoaded && animationLoaded)
            {
                OnChanged();
            }
        }

        /// <summary>
        /// Debug.LogException runs even when Logging is off; only the Logger message depends on
        /// Logging.
        /// </summary>
        public void LogException(Exception exception)
        {
            if (Logging)
            {
                Logger._(i => i.Log(exception.Message));
            }
            Debug.LogException(exception);
        }

        public void Log(object value)
        {
            if (Logging)
            {
                Logger._(i => i.Log(value));
            }
        }
        public void Log(string message)
        {
            if (Logging)
            {
                Logger._(i => i.Log(message));
            }
        }
        /// <summary>
        /// Unlike the other Log methods, this one also writes to the Unity console.
        /// </summary>
        public void LogFormat(string format, params object[] args)
        {
            if (Logging)
            {
                var message = string.Format(format, args);

                Logger._(i => i.Log(message));
                Debug.Log(message);
            }
        }
    }
}
