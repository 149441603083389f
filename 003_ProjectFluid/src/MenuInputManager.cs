namespace ProjectFluid
{
    /// <summary>
    /// Aggregates input and separates the various events (i.e. accept ... once per "press", not more often)
    /// like separate "Up" and "Down" handling
    /// </summary>
    public class MenuInputManager
    {
        private readonly IInputManager input;
        private bool pendingAccept = false;
        private bool pendingBreak = false;
        private bool canAcceptFurther;
        private bool canBreakFurther;

        public MenuInputManager(IInputManager inp)
        {
            input = inp;
            canAcceptFurther = true;
            canBreakFurther = true;
        }

        /// <summary>
        /// Update the menu input manager each frame
        /// </summary>
        public void Update(GameState state)
        {
            // We need to count only new accept events, not further ones (for each press/release only one event)
            if (input.KeyDown_MenuAccept)
            {
                // Only the first frame of a hold raises the event. It stays pending until
                // consumed, so several presses before one consume count as a single event.
                if (canAcceptFurther)
                {
                    pendingAccept = true;
                }

                canAcceptFurther = false;
            }
            else
            {
                // Releasing the key re-arms it for the next press.
                canAcceptFurther = true;
            }

            // Same for break event
            if (input.KeyDown_MenuBreak)
            {
                if (canBreakFurther)
                {
                    pendingBreak = true;
                }

                canBreakFurther = false;
            }
            else
            {
                canBreakFurther = true;
            }
        }

        /// <summary>
        /// Consumes the current accept event from the accepted events
        /// </summary>
        public bool ConsumeAccept()
        {
            if (pendingAccept)
            {
                pendingAccept = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes the current break event from the accepted events
        /// </summary>
        public bool ConsumeBreak()
        {
            if (pendingBreak)
            {
                pendingBreak = false;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Consumes the current start event from the accepted events
        /// </summary>
        public bool ConsumeStart()
        {
            // Start shares the break flag, so consuming start also consumes a pending break, and
            // the other way round.
            return ConsumeBreak();
        }
    }
}
