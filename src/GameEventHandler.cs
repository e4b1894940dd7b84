/*
 * Signature every OnGameEvent subscriber must match, receiving base EventArgs.
 */
using System;

namespace FarseerPhysics.HelloWorld
{
    public delegate void GameEventHandler(EventArgs args);
}
