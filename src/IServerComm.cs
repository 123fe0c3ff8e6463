/*
 * Queues commands to the server for a set player id and raises an event when data does not match.
 */
using System;
using Jalsato.Service.Noraneco.ServerAPI;

namespace Jalsato.Service.Noraneco
{
    public interface IServerComm
    {
        event Action<string, string> onDataMismatch;
        void SetPlayerId(int playerId);
        void AddCommand(ICommand command);
    }
}
