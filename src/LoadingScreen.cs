/*
 * Removes and unloads every screen from the manager, then calls the supplied handler with the
 * manager as sender so it can add the next screen.
 */
using System;
using JetOut;
using Microsoft.Xna.Framework;


namespace JetOut
{
    public class LoadingScreen
    {



        public static void Load(ScreenManager screenManager, EventHandler<EventArgs> loadNextScreen, EventArgs args)
        {
            
            // Screens returns an array copy, so removing screens inside this loop is allowed.
            foreach (GameScreen s in screenManager.Screens)
            {
                screenManager.RemoveScreen(s);
            }
            loadNextScreen(screenManager, args);

            


        }


        
    }
}
