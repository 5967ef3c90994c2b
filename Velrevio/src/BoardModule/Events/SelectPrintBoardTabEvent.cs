/*
 * Prism event that carries an untyped object payload to its subscribers.
 */
using System;
using Velrevio.BoardModule.ViewModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class SelectPrintBoardTabEvent : CompositePresentationEvent<Object>
    {
    }
}
