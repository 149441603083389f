using System;
using System.Collections.Generic;
using ProjectFluid;

namespace ProjectFluidEditor
{
    public class LevelValidator
    {
        #region Definition
        /// <summary>
        /// Entrée d'un résultat de validation.
        /// </summary>
        public struct Entry
        {
            public Severity    Severity;
            public string Message;

            /// <summary>
            /// Constructeur.
            /// </summary>
            /// <param name="_Severity">Niveau de criticité.</param>
            /// <param name="_Message">Message.</param>
            public Entry(Severity _Severity, string _Message)
            {
                Severity = _Severity;
                Message = _Message;
            }
        }

        /// <summary>
        /// Niveaux de criticité.
        /// </summary>
        public enum Severity : int
        {
            /// <summary>
            /// Notification d'un processus de validation.
            /// </summary>
            INFO = 0,

            /// <summary>
            /// Prévient l'utilisateur qu'il faudrait faire attention.
            /// </summary>
            WARNING = 1,

            /// <summary>
            /// Problèmes graves. Nécéssite des actions pour rétablir la cohérence.
            /// </summary>
            ERROR = 2,
        }
        #endregion Definition
        #region Field
        public readonly EditorLevel         Level;
        public List< Entry >                Result = new List< Entry >();
        #endregion Field
        #region Constructor
        /// <summary>
        /// Constructeur.
        /// </summary>
        public LevelValidator(EditorLevel _Level)
        {
            Level = _Level;
        }
        #endregion Constructor
        #region Function
        /// <summary>
        /// Lance les controles.
        /// </summary>
        public void Run()
        {
            // Each run replaces the results from the previous run.
            Result.Clear();
            CheckClosure();
        }

        /// <summary>
        /// Vérifie la fermeture du level.
        /// </summary>
        private void CheckClosure()
        {
            EditorLevel level = this.Level;
            for (uint x = 0; x < level.Width; ++x)
            {
                for(uint y = 0; y < level.LayerCount; ++y)
                {
                    for(uint z = 0; z < level.Depth; ++z)
                    {
                        Tile tile = level.GetTile(x, y, z);
                        if(tile.Type == TileType.Player)
                        {
                            // Only the first player tile found is checked, and the method returns
                            // after a single entry is added.
                            if(CheckClosure(x, y, z, new HashSet< uint >()))
                                Result.Add(new Entry(Severity.INFO , "CheckClosure: level is closed"));
                            else
                                Result.Add(new Entry(Severity.ERROR, "CheckClosure: level is not closed"));
                            return;
                        }
                    }
                }
            }
            // This is reached only when the scan finds no player tile.
            Result.Add(new Entry(Severity.ERROR, "CheckClosure: no player in scene"));
        }

        /// <summary>
        /// Vérifie la fermeture du level.
        /// </summary>
        /// <param name="x">x de départ.</param>
        /// <param name="y">y de départ.</param>
        /// <param name="z">z de départ.</param>
        /// <param name="history">Historique des coordonées déjà passée.</param>
        /// <returns>Faux si une case sur la bordure est accessible sinon vrai.</returns>
        private bool CheckClosure(uint x, uint y, uint z, HashSet< uint > history)
        {
            EditorLevel level = this.Level;
            // Flattened index with x fastest, then layer, then depth. In a 10-wide, 4-layer level,
            // (2, 1, 3) gives 2 + 10 + 120 = 132.
            uint index = x + y * level.Width + z * level.Width * level.LayerCount;

            // Cells already in history count as closed, so each cell is expanded only once and
            // cycles in empty space end here.
            if(history.Contains(index))
                return true;
            // The cell must be recorded before visiting neighbours, or two adjacent empty cells
            // would queue each other forever.
            history.Add(index);
            Stack< uint[] > pending = new Stack< uint[] >();
            pending.Push(new uint[] { x, y, z });
            while(pending.Count > 0)
            {
            uint[] cell = pending.Pop();
            x = cell[0]; y = cell[1]; z = cell[2];

            // Any visited cell on the outer shell means the empty region reaches the border. This
            // test must come before the neighbour reads so that x - 1 and x + 1 stay inside the
            // grid and never wrap below zero.
            if(x == 0 || y == 0 || z == 0 || x == level.Width - 1 || y == level.LayerCount - 1 || z == level.Depth - 1)
                return false;

            // Only empty neighbours continue the flood fill. The first path that reaches the
            // border returns false right away, skipping the remaining neighbours.
            PushIfEmpty(x - 1, y    , z    , history, pending);
            PushIfEmpty(x + 1, y    , z    , history, pending);
            PushIfEmpty(x    , y - 1, z    , history, pending);
            PushIfEmpty(x    , y + 1, z    , history, pending);
            PushIfEmpty(x    , y    , z - 1, history, pending);
            PushIfEmpty(x    , y    , z + 1, history, pending);
            }
            return true;
        }

        private void PushIfEmpty(uint x, uint y, uint z, HashSet< uint > history, Stack< uint[] > pending)
        {
            EditorLevel level = this.Level;
            uint index = x + y * level.Width + z * level.Width * level.LayerCount;
            if(level.GetTile(x, y, z).IsEmpty && history.Add(index))
                pending.Push(new uint[] { x, y, z });
        }
        #endregion Function
    }
}
