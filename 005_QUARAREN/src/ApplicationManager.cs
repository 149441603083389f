/*
 * Holds process-wide state in static fields: constructing an ApplicationManager records the name,
 * directory and logger and marks the software as running, and disposing it clears IsRunning before
 * handing off to the base disposal, so the constructor and disposal bracket the software's run.
 */
namespace QUARAREN
{
    /// <summary>
    /// ソフトウェア上の流れを管理する Class
    /// </summary>
    public class ApplicationManager : Disposable
    {
        private static string applicationName;

        private static string applicationDirectory;

        private static Logger logger;

        /// <summary>
        /// ロガー
        /// </summary>
        public static Logger Logger
        {
            get
            {
                // Stays null until an ApplicationManager has been constructed.
                return logger;
            }
        }

        /// <summary>
        /// アプリケーション全体に関わる変数、関数を宣言します。
        /// </summary>
        /// <param name="applicationName_">ソフトウェア名(ロガー保存に使われます)</param>
        /// <param name="applicationDirectory_">ソフトウェアのファイルが保存されているディレクトリ</param>
        /// <param name="logger">ログ出力先</param>
        public ApplicationManager(string applicationName_, string applicationDirectory_, Logger logger)
            : base(true)
        {
            // These fields are static, so each new instance overwrites the values every other
            // reader sees.
            applicationName = applicationName_;

            applicationDirectory = applicationDirectory_;

            IsRunning = true;

            ApplicationManager.logger = logger;
        }

        /// <summary>
        /// コンストラクタと対をなし、ソフトウェアの終了に使われます
        /// </summary>
        protected override void DisposeObject()
        {
            // Cleared before base disposal so IsRunning already reads false while the rest of
            // disposal runs.
            IsRunning = false;

            base.DisposeObject();
        }

        /// <summary>
        /// ソフトウェアが保存されているディレクトリを取得します
        /// </summary>
        public static string ApplicationDirectory
        {
            get
            {
                // Stays null until an ApplicationManager has been constructed.
                return applicationDirectory;
            }
        }

        /// <summary>
        /// エラーがあったかどうか
        /// </summary>
        public static bool ErrorState = false;

        /// <summary>
        /// ソフトウェアが実行中かどうか
        /// </summary>
        public static bool IsRunning = false;
    }
}
