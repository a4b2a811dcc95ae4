#!/usr/bin/env bash
# Starts the real test servers on 127.0.0.1, installing them from Debian's packages when missing;
# safe to run again. sshd (openssh-server) on port 22, with an ed25519 host key of its own, and
# pyftpdlib (python3-pyftpdlib) on port 2121, write-enabled; one account, with a password and an
# authorized OpenSSH key, for both. What the tests and tries need goes to .servers/env:
#   bash servers.sh [COMMAND...]   starts the servers, then runs COMMAND with that environment.
set -eu
cd "$(dirname "$0")"
STATE=$PWD/.servers
ACCOUNT=wsftest
PASSWORD=wsftest-Pass1
FTP_PORT=2121

if [ ! -x /usr/sbin/sshd ] || ! /usr/bin/python3 -c 'import pyftpdlib' 2>/dev/null; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq openssh-server python3-pyftpdlib >/dev/null
fi

mkdir -p "$STATE" /run/sshd
id "$ACCOUNT" >/dev/null 2>&1 || useradd -m -s /bin/bash "$ACCOUNT"
echo "$ACCOUNT:$PASSWORD" | chpasswd
HOME_DIR=$(getent passwd "$ACCOUNT" | cut -d: -f6)
[ -f "$STATE/host_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$STATE/host_ed25519"
[ -f "$STATE/id_ed25519" ] || ssh-keygen -q -t ed25519 -N '' -f "$STATE/id_ed25519"
install -d -m 700 -o "$ACCOUNT" -g "$ACCOUNT" "$HOME_DIR/.ssh"
install -m 600 -o "$ACCOUNT" -g "$ACCOUNT" "$STATE/id_ed25519.pub" "$HOME_DIR/.ssh/authorized_keys"
cat > "$STATE/sshd_config" <<CONF
ListenAddress 127.0.0.1
Port 22
HostKey $STATE/host_ed25519
PidFile $STATE/sshd.pid
PasswordAuthentication yes
PubkeyAuthentication yes
KbdInteractiveAuthentication no
UsePAM yes
Subsystem sftp internal-sftp
CONF

# Stop what an earlier run started, from this checkout or another, then start both anew.
pkill -f "sshd -f .*/\.servers/sshd_config" || true
pkill -f "pyftpdlib -i 127.0.0.1 -p $FTP_PORT" || true
sleep 1
/usr/sbin/sshd -f "$STATE/sshd_config" -E "$STATE/sshd.log"
nohup /usr/bin/python3 -m pyftpdlib -i 127.0.0.1 -p "$FTP_PORT" -w -u "$ACCOUNT" -P "$PASSWORD" -d "$HOME_DIR" \
  > "$STATE/ftpd.log" 2>&1 &
for port in 22 "$FTP_PORT"; do
  for _ in $(seq 50); do
    (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null && break
    sleep 0.2
  done
  (exec 3<>"/dev/tcp/127.0.0.1/$port") 2>/dev/null || { echo "servers.sh: nothing listens on 127.0.0.1:$port; see $STATE" >&2; exit 1; }
done

FINGERPRINT=$(ssh-keygen -lf "$STATE/host_ed25519.pub" | awk '{print $2}')
cat > "$STATE/env" <<ENV
export WINSCP_HOST=127.0.0.1
export WINSCP_USER=$ACCOUNT
export WINSCP_PASSWORD=$PASSWORD
export WINSCP_HOME=$HOME_DIR
export WINSCP_FTP_PORT=$FTP_PORT
export WINSCP_HOSTKEY="ssh-ed25519 255 ${FINGERPRINT#SHA256:}="
export WINSCP_KEYFILE=$STATE/id_ed25519
ENV
cat "$STATE/env"
. "$STATE/env"
[ $# -eq 0 ] || exec "$@"
