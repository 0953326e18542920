# Stand-in for the remote 3D-analysis tool's command listener. It listens on 127.0.0.1 on the
# port given on its command line, evaluates each command it receives as Tcl once the sender
# closes the connection, and defines the one tool command that the library uses:
# `app send VALUE HOST PORT` connects to HOST:PORT and writes VALUE.
#   tclsh stubs/avizo-listener.tcl PORT

proc app {command value host port} {
    if {$command ne "send"} {
        error "unknown app command: $command"
    }
    set reply [socket $host $port]
    puts -nonewline $reply $value
    close $reply
}

proc accept {channel address port} {
    fconfigure $channel -blocking 0 -encoding utf-8
    fileevent $channel readable [list receive $channel]
}

proc receive {channel} {
    append ::commands($channel) [read $channel]
    if {[eof $channel]} {
        close $channel
        if {[catch {uplevel #0 $::commands($channel)} message]} {
            puts stderr $message
        }
        unset ::commands($channel)
    }
}

socket -server accept -myaddr 127.0.0.1 [lindex $argv 0]
vwait forever
