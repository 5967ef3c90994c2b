/*
 * Prism event that carries a Guid payload to its subscribers.
 */
using System;
using Velrevio.BoardModule.ViewModels;
using Microsoft.Practices.Prism.Events;

namespace Velrevio.BoardModule.Events
{
    public class PrintBoardEvent : CompositePresentationEvent<Guid>
    {
    }
}
