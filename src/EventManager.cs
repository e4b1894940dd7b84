/*
 * Defines the argument types for game events and a static hub with one process-wide event that
 * raises them. Any code can pass any EventArgs to FireEvent. Every subscriber gets the same object
 * and has to check its runtime type, such as AmmoCollissionEvent or ShowSceneEvent, to decide
 * whether to act. If nothing has subscribed, firing does nothing.
 */
using System;
using FarseerPhysics.Dynamics;

namespace FarseerPhysics.HelloWorld
{
    public class AmmoCollissionEvent : EventArgs
    {
        /// <summary>
        /// Holds the body of the Shooter that fired, not the ammo body. The ammo body has already
        /// been removed from the world when this event is raised.
        /// </summary>
        public Body shooterBody;
        public Body collissionBody;

        public AmmoCollissionEvent(Body shooterBody, Body collissionBody)
        {
            this.shooterBody = shooterBody;
            this.collissionBody = collissionBody;
        }
    }

    public class ShowSceneEvent : EventArgs
    {
        public SceneType SceneToShow;
        public int Param;

        /// <summary>
        /// Param defaults to 0 when a scene needs no extra value.
        /// </summary>
        public ShowSceneEvent(SceneType sceneToShow, int param = 0)
        {
            this.SceneToShow = sceneToShow;
            Param = param;
        }
    }

    public class GameOverEvent : EventArgs
    {
        public GameOverEvent()
        {
        }
    }

    public class NewHighscoreEvent : EventArgs
    {
        public NewHighscoreEvent()
        {
        }
    }

    public class ExitGameEvent : EventArgs
    {
        public ExitGameEvent()
        {
        }
    }

    public static class EventManager
    {
        public static event GameEventHandler OnGameEvent;

        public static void FireEvent(EventArgs eventArgs)
        {
            if (OnGameEvent != null)
            {
                OnGameEvent(eventArgs);
            }
        }
    }
}
